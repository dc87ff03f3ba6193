/*
 * Backs the details screen of a construction site appointment. Prepare keeps the parameter and
 * derives the date, title, description and note. LoadDetailsAsync then fetches the site's staff
 * and inventory. Staff arrive as a mixed list of IMvxViewModel items, and only those that are
 * DetailsItemViewModel get the shared note and status commands. Loading is not skipped for note
 * appointments, but LoadDetailsAsync still needs Prepare to have set Model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public class ConstructionSiteDetailsViewModel : ViewModelBase<AppointmentModel>
    {
        private readonly IStaffService _staffService;
        private readonly IInventoryService _inventoryService;      
        
        /// <summary>
        /// Typed as IMvxViewModel so the staff list can hold items that are not
        /// DetailsItemViewModel.
        /// </summary>
        private IList<IMvxViewModel> _staff;
        private IList<InventoryItemViewModel> _inventory;
        
        private ICommand _showNoteCommand;
        private ICommand _showStatusCommand;
        private ICommand _cancelCommand;

        public AppointmentModel Model { get; private set; }
        /// <summary>
        /// These are set only in Prepare and raise no change notification.
        /// </summary>
        public string DateTitle { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Note { get; private set; }

        /// <summary>
        /// Throws if read before Prepare assigns Model.
        /// </summary>
        public bool IsNoteAppointment => Model.IsNoteModel();

        public IList<IMvxViewModel> Staff
        {
            get => _staff;
            set => SetProperty(ref _staff, value);
        }

        public IList<InventoryItemViewModel> Inventory
        {
            get => _inventory;
            set => SetProperty(ref _inventory, value);
        }

        /// <summary>
        /// The command is built lazily and cached, so every child item receives this same instance,
        /// which passes its AppointmentModel on to NoteViewModel.
        /// </summary>
        public ICommand ShowNoteCommand =>
            _showNoteCommand ??
            (_showNoteCommand =
                new ExtendedMvxAsyncCommand<AppointmentModel>(
                    model => NavigateAsync<NoteViewModel, AppointmentModel>(model)));

        public ICommand ShowStatusCommand =>			
            _showStatusCommand ??
            (_showStatusCommand =
                new ExtendedMvxAsyncCommand<AppointmentModel>(
                    model => NavigateAsync<StatusViewModel, AppointmentModel>(model)));

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));

        public ConstructionSiteDetailsViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IMvxNavigationService navigationService, IStaffService staffService, IInventoryService inventoryService) : base(localeAdapter, deviceInfoAdapter, navigationService)
        {
            _staffService = staffService;
            _inventoryService = inventoryService;
        }

        public override void Prepare(AppointmentModel parameter)
        {
            Model = parameter;

            // Four or more M characters yield the full month name, formatted with the current
            // culture.
            DateTitle = parameter.Datum.ToString("d MMMMM yyyy");

            // The title comes from GetTitle for note and regular appointments alike.
            Title = parameter.GetTitle();       
                  
            if (IsNoteAppointment)
            {
                // A note appointment gets a description that includes project notes plus the
                // from-to note text. For other appointments, Note is left unset.
                Description = parameter.GetDescriptionWithProjectNotes();
                Note = parameter.GetNotesFromTo();
            }
            else
            {
                Description = parameter.GetDescription();                
            }            
        }

        public async Task LoadDetailsAsync()
        {
            var staff = await _staffService.GetStaffDataForConstructionSiteAsync(Model);
            var inventory = await _inventoryService.GetInventoryDataForConstructionSiteAsync(Model);
                                                                
            // OfType keeps only DetailsItemViewModel entries, so other staff items get no commands
            // but are still published in Staff.
            SetChildrenCommands(staff.OfType<DetailsItemViewModel>());
            SetChildrenCommands(inventory);
            
            // Lists are published after their items have commands, so bindings never see items
            // without them.
            Staff = staff;
            Inventory = inventory;
        }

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
