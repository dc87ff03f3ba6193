/*
 * Backs the details screen of a group appointment. Prepare keeps the parameter and derives the
 * date, title, description and note texts. LoadDetailsAsync fetches staff, inventory, external
 * services and events through the group variants of the services. Every fetched item gets this
 * view model's shared note and status commands before the lists are published through
 * change-notifying properties. Loading also runs for note appointments, and Prepare must come
 * first because every load passes Model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Navigation;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public class GroupDetailsViewModel : ViewModelBase<AppointmentModel>
    {
        private readonly IStaffService _staffService;
        private readonly IInventoryService _inventoryService;
        private readonly IExternalServicesService _externalServicesService;
        private readonly IEventsService _eventsService;

        /// <summary>
        /// These stay null until LoadDetailsAsync finishes, and SetProperty notifies the view when
        /// a list is replaced.
        /// </summary>
        private IList<StaffItemViewModel> _staff;
        private IList<InventoryItemViewModel> _inventory;
        private IList<ExternalServiceItemViewModel> _externalServices;
        private IList<EventItemViewModel> _events;

        private ICommand _showNoteCommand;
        private ICommand _showStatusCommand;
        private ICommand _cancelCommand;

        public AppointmentModel Model { get; private set; }
        
        /// <summary>
        /// Plain auto-properties that are set once in Prepare and raise no change notification.
        /// </summary>
        public string DateTitle { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Note { get; private set; }

        public IList<StaffItemViewModel> Staff 
        {
            get => _staff;
            set => SetProperty(ref _staff, value);
        }
    
        public IList<InventoryItemViewModel> Inventory 
        {
            get => _inventory;
            set => SetProperty(ref _inventory, value);
        }
        
        public IList<ExternalServiceItemViewModel> ExternalServices 
        {
            get => _externalServices;
            set => SetProperty(ref _externalServices, value);
        }

        public IList<EventItemViewModel> Events
        {
            get => _events;
            set => SetProperty(ref _events, value);
        }

        /// <summary>
        /// The command is created on first access and cached, so all child items share one
        /// instance, which navigates to NoteViewModel with the item's AppointmentModel.
        /// </summary>
        public ICommand ShowNoteCommand => 
            _showNoteCommand ?? 
            (_showNoteCommand = 
                new ExtendedMvxAsyncCommand<AppointmentModel>(
                    model => NavigateAsync<NoteViewModel, AppointmentModel>(model)));

        /// <summary>
        /// Uses the same lazy, cached pattern, but navigates to StatusViewModel.
        /// </summary>
        public ICommand ShowStatusCommand =>
            _showStatusCommand ??
            (_showStatusCommand =
                new ExtendedMvxAsyncCommand<AppointmentModel>(
                    model => NavigateAsync<StatusViewModel, AppointmentModel>(model)));

        /// <summary>
        /// Wraps the inherited CloseAsync in a cached command.
        /// </summary>
        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));

        public GroupDetailsViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IMvxNavigationService navigationService, IStaffService staffService, IInventoryService inventoryService, IExternalServicesService externalServicesService, IEventsService eventsService) : base (localeAdapter, deviceInfoAdapter, navigationService)
        {
            _staffService = staffService;
            _inventoryService = inventoryService;
            _externalServicesService = externalServicesService;
            _eventsService = eventsService;
        }

        public override void Prepare(AppointmentModel parameter)
        {
            Model = parameter;

            // Four or more M characters give the full month name, formatted with the current
            // culture.
            DateTitle = parameter.Datum.ToString("d MMMMM yyyy");

            // A group note takes its title from GetNotesGroup and its note from GetNotesFromTo,
            // and Description stays null in that case.
            if (parameter.IsNoteModel())
            {
                Title = parameter.GetNotesGroup();
                Note = parameter.GetNotesFromTo();
            }
            else
            {
                Title = parameter.GetTitle();
                Description = parameter.GetDescription();
                // Model was set above and is the same object as parameter.
                Note = Model.Notizen;
            }
        }

        public async Task LoadDetailsAsync()
        {
            // The awaits run in sequence, so an exception from any of them leaves all four lists
            // unchanged.
            var staff = await _staffService.GetStaffDataForGroupAsync(Model);
            var inventory = await _inventoryService.GetInventoryDataForGroupAsync(Model);
            var externalServices = await _externalServicesService.GetExternalServicesForGroupAsync(Model);
            var events = await _eventsService.GetEventsForGroupAsync(Model);
                        
            // Commands go onto items before the lists are published, so bound items always have
            // them. A null list is skipped here and then published as null.
            SetChildrenCommands(staff);
            SetChildrenCommands(inventory);
            SetChildrenCommands(externalServices);
            SetChildrenCommands(events);

            Staff = staff;
            Inventory = inventory;
            ExternalServices = externalServices;
            Events = events;
        }

        /// <summary>
        /// Each typed list is accepted through IEnumerable covariance, so every item type passed
        /// here derives from DetailsItemViewModel.
        /// </summary>
        private void SetChildrenCommands(IEnumerable<DetailsItemViewModel> viewModels)
        {
            if (viewModels == null)
                return;

            foreach (var viewModel in viewModels)
            {
                viewModel.ShowNoteCommand = ShowNoteCommand;
                viewModel.ShowStatusCommand = ShowStatusCommand;
            }
        }
    }
}
