/*
 * Turns one appointment model into a group header for absences. Prepare copies the LSTA value and
 * builds a display title from it; the class holds no other state and no commands.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// ViewModel of the grouping by LSTA.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AbsenceGroupViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>
    {
        public int LSTA { get; private set; }
        public string Title { get; private set; }

        public AbsenceGroupViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            LSTA = parameter.LSTA;
            // The title joins the code and its description with one space, so LSTA 12 with
            // description "X" gives "12 X".
            Title = $"{parameter.LSTA} {parameter.LSTABez}";
        }
    }
}
