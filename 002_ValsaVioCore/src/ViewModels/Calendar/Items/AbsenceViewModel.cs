/*
 * A details list item of type Absence: it fills the shared fields through the base Prepare, then
 * sets Name to the appointment's staff notes text.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the Absence list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AbsenceViewModel : DetailsItemViewModel
    {
        public override DetailType Type => DetailType.Absence;

        public AbsenceViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // The base call sets Model, the dates, Note and the status fields but never Name,
            // which each subclass sets itself.
            base.Prepare(parameter);
            Name = parameter.GetNotesStaff();
        }
    }
}
