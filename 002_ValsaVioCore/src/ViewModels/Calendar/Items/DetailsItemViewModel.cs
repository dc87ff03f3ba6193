/*
 * Shared base for the details list items. Prepare keeps the appointment model and derives the
 * times, the fix flag, the note text, the status and the lock state from it. Subclasses supply
 * Type and set Name and HasIcon after calling the base Prepare. The note and status commands are
 * not created here: an owning view model assigns them through setters that raise change
 * notifications for bound views.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the details list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class DetailsItemViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>
    {
        #region Commands
        /// <summary>
        /// Both fields stay null until an owner assigns a command through the public properties.
        /// </summary>
        private ICommand _showNoteCommand;
        private ICommand _showStatusCommand;
        #endregion

        /// <summary>
        /// The type of the appointment for being able to filter by the type.
        /// </summary>
        public abstract DetailType Type { get; }

        public AppointmentsResponseModel.AppointmentModel Model { get; protected set; }
        /// <summary>
        /// Date, From and To read through Model on each access, so they always follow the model
        /// passed to Prepare.
        /// </summary>
        public DateTime Date => Model.Datum;
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public TimeSpan From => Model.ZeitVon;
        public TimeSpan To => Model.ZeitBis;
        public string Name { get; protected set; }
        public bool HasIcon { get; protected set; }
        public bool Fix { get; protected set; }
        public string Note { get; protected set; }
        public bool HasStatusText { get; protected set; }
        public Color StatusColor { get; protected set; }
        public bool IsLocked { get; private set; }

        public ICommand ShowNoteCommand
        {
            get => _showNoteCommand;
            set => SetProperty(ref _showNoteCommand, value);
        }

        public ICommand ShowStatusCommand
        {
            get => _showStatusCommand;
            set => SetProperty(ref _showStatusCommand, value);
        }

        /// <summary>
        /// Basic default constructor.
        /// </summary>
        protected DetailsItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            Model = parameter;
            // A day at midnight plus a 07:00 offset gives 07:00 on that day. An offset beyond 24
            // hours moves the instant into the next day.
            StartDate = parameter.Datum + parameter.ZeitVon;
            EndDate = parameter.Datum + parameter.ZeitBis;
            Fix = parameter.Fix;
            // Subclasses may replace Note after this call, for example with an empty string.
            Note = parameter.Notizen;
            HasStatusText = parameter.HasStatusText();
            StatusColor = parameter.GetStatusColor();

            IsLocked = parameter.IsLocked;
        }
    }
}
