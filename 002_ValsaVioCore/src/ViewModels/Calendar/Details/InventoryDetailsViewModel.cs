/*
 * Shows one appointment on a details screen. Prepare stores the model and precomputes the title
 * strings, description and status color, while the other properties read the model directly, so
 * Prepare must run before anything binds to them. PostInitialize then asks the domain service, for
 * non-note appointments only, whether extended inventory info is available, and raises a change
 * for HasExtendedDetails. The two commands navigate to the note view or close this one.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.API;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using ValsaVio.Core.Services.Appointments;

namespace ValsaVio.Core.ViewModels.Calendar.Details
{
    /// <summary>
    /// Inventory details view model.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class InventoryDetailsViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>
    {

        #region Private fields

        private readonly IInventoryService _inventoryService;

        private readonly ISeldenorDomainService _seldenorDomainService;

        private bool _hasExtendedDetails;

        private ICommand _showNoteCommand;

        private ICommand _cancelCommand;

        #endregion

        #region View model visible properties

        /// <summary>
        /// Gets a model passed as argument to prepare method
        /// </summary>
        /// <value>AppointmentModel</value>
        public AppointmentsResponseModel.AppointmentModel Model { get; private set; }

        /// <summary>
        /// Note, PrepareNames and PostInitialize all branch on this flag.
        /// </summary>
        public bool IsNoteAppointment => Model.IsNoteModel();

        public string DateTitle { get; private set; }

        public string Title { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Note appointments show the text from GetNotesFromTo; other appointments show the raw
        /// Notizen field.
        /// </summary>
        public string Note => !IsNoteAppointment ? Model.Notizen : Model.GetNotesFromTo();

        public TimeSpan From => Model.ZeitVon;

        public TimeSpan To => Model.ZeitBis;

        public decimal Amount => Model.Menge;

        public bool IsFixed => Model.Fix;

        public Color StatusColor { get; private set; }

        public string StatusText => Model.StatusText;

        public DateTime StartDate => Model.OrgDatumVon;

        public DateTime EndDate => Model.OrgDatumBis;

        /// <summary>
        /// Only this property raises change notification, because it is set asynchronously after
        /// the view is bound, while the others are set in Prepare beforehand.
        /// </summary>
        public bool HasExtendedDetails
        {
            get => _hasExtendedDetails;
            private set => SetProperty(ref _hasExtendedDetails, value);
        }

        /// <summary>
        /// Created lazily on first access; the appointment passed to NoteViewModel is the command
        /// argument from the binding, not Model.
        /// </summary>
        public ICommand ShowNoteCommand => _showNoteCommand ??= new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(arg => NavigateAsync<NoteViewModel, AppointmentsResponseModel.AppointmentModel>(arg));

        public ICommand CancelCommand => _cancelCommand ??= new ExtendedMvxAsyncCommand(CloseAsync);

        #endregion

        public InventoryDetailsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IMvxNavigationService navigationService,
            ISeldenorDomainService seldenorDomainService,
            IInventoryService inventoryService)
            : base(localeAdapter, deviceInfoAdapter, navigationService)
        {
            _seldenorDomainService = seldenorDomainService;
            _inventoryService = inventoryService;
        }

        /// <inheritdoc />
        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // Model must be set first, because PrepareNames reads IsNoteAppointment, which reads
            // Model.
            Model = parameter;

            // With five M's, .NET formatting prints the full month name, so the result is the day,
            // the culture's month name and the four-digit year.
            DateTitle = string.Format("{0:d MMMMM yyyy}", parameter.Datum);
            PrepareNames(parameter);
            Name = string.Format("{0} {1}", parameter.INR, parameter.Bezeichnung);
            Description = parameter.GetDescription();
            StatusColor = parameter.GetStatusColor();
        }

        /// <inheritdoc />
        public override async Task PostInitialize()
        {
            // Note appointments skip the lookup, so HasExtendedDetails stays false for them.
            if (!IsNoteAppointment)
                HasExtendedDetails = await _seldenorDomainService.IsExtendedInventoryInfoAvailableAsync();
        }

        #region Private methods

        private void PrepareNames(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // A note's title joins INR and the note's employee with a dash, instead of using
            // GetTitle.
            if (IsNoteAppointment)
            {
                Title = $"{parameter.INR} - {parameter.GetNotesEmployee()}";
                return;
            }

            Title = parameter.GetTitle();
        }

        #endregion
    }
}
