/*
 * Backs the details screen of a single appointment. Prepare stores the navigation parameter and
 * derives the date, title, description and note texts. LoadDetailsAsync then fetches staff,
 * inventory, external service and event item lists from four services. Each fetched item receives
 * this view model's shared note and status commands, so tapping an item navigates from here with
 * an AppointmentModel parameter. Note appointments skip the detail loads, and Prepare must run
 * before LoadDetailsAsync or IsNoteAppointment because both read Model.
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
    /// <summary>
    /// Preserve with AllMembers keeps the linker from removing members that are only reached
    /// through bindings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AppointmentDetailsViewModel : ViewModelBase<AppointmentModel>
    {
        private readonly IStaffService _staffService;
        private readonly IInventoryService _inventoryService;
        private readonly IExternalServicesService _externalServicesService;
        private readonly IEventsService _eventsService;

        /// <summary>
        /// Bindable lists stay null until LoadDetailsAsync assigns them, and their setters go
        /// through SetProperty so the view is notified when a list is replaced.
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
        /// These are assigned only in Prepare, and as plain auto-properties they raise no change
        /// notification.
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
        /// The command is created on first access and cached, so every child item shares one
        /// instance, which passes the item's AppointmentModel on to NoteViewModel.
        /// </summary>
        public ICommand ShowNoteCommand =>
            _showNoteCommand ?? (_showNoteCommand = new ExtendedMvxAsyncCommand<AppointmentModel>(model => NavigateAsync<NoteViewModel, AppointmentModel>(model)));
        public ICommand ShowStatusCommand =>			
            _showStatusCommand ?? (_showStatusCommand = new ExtendedMvxAsyncCommand<AppointmentModel>(model => NavigateAsync<StatusViewModel, AppointmentModel>(model)));

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));

        /// <summary>
        /// Reads Model, so it throws if used before Prepare has assigned it.
        /// </summary>
        public bool IsNoteAppointment => Model.IsNoteModel();

        public AppointmentDetailsViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IMvxNavigationService navigationService, IStaffService staffService, IInventoryService inventoryService, IExternalServicesService externalServicesService, IEventsService eventsService) : base(localeAdapter, deviceInfoAdapter, navigationService)
        {
            _staffService = staffService;
            _inventoryService = inventoryService;
            _externalServicesService = externalServicesService;
            _eventsService = eventsService;
        }

        public override void Prepare(AppointmentModel parameter)
        {
            // Model is assigned first because PrepareNames checks IsNoteAppointment, which reads
            // it.
            Model = parameter;

            // Four or more M characters give the full month name, so the text is day, month name
            // and four-digit year in the current culture.
            DateTitle = parameter.Datum.ToString("d MMMMM yyyy");

            PrepareNames(parameter);
        }

        public async Task LoadDetailsAsync()
        {
            // For note appointments nothing is fetched, and the four lists keep their current
            // values.
            if (IsNoteAppointment)
                return;

            // The four requests run one after another, and if any of them throws, none of the
            // lists below is assigned.
            var staff = await _staffService.GetStaffDataAsync(Model);
            var inventory = await _inventoryService.GetInventoryDataAsync(Model);
            var externalServices = await _externalServicesService.GetExternalServicesAsync(Model);
            var events = await _eventsService.GetEventsAsync(Model);

            // Commands are attached before the lists are published, so the view never binds to
            // items that lack them.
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
        /// The typed lists arrive here through IEnumerable covariance, which requires each item
        /// type to derive from DetailsItemViewModel. A null list is skipped here and is later
        /// assigned as null.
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

        private void PrepareNames(AppointmentModel parameter)
        {
            // A note appointment takes its title from GetNotesEmployee and its note from
            // GetNotesFromTo, leaving Description null.
            if (IsNoteAppointment)
            {
                Title = parameter.GetNotesEmployee();
                Note = parameter.GetNotesFromTo();
            }
            else
            {
                // Absences get their own title, and every other appointment uses the regular one.
                if (parameter.IsAbsenceModel())
                {
                    Title = parameter.GetAbsenceTitle();				  
                }
                else
                {
                    Title = parameter.GetTitle();
                }

                Description = parameter.GetDescription();
                // Model is the same object as parameter, because Prepare set it before this call.
                Note = Model.Notizen;
            }
        }
    }
}
