/*
 * Reuses the note page to show an appointment's status. Prepare fills the inherited Title with the
 * name and Body with the status text instead of the notes.
 */
using MvvmCross;
using MvvmCross.Navigation;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar
{
    /// <summary>
    /// ViewModel which is handling all data for the status page display.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StatusViewModel : NoteViewModel
    {
        public StatusViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IMvxNavigationService navigationService)
            : base(localeAdapter, deviceInfoAdapter, navigationService)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            Title = parameter.Bezeichnung;
            // The base Prepare is not called, so only these two fields are taken from the model.
            Body = parameter.StatusText;
        }
    }
}
