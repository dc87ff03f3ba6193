/*
 * Turns one appointment model into a header in the staff list. It keeps the grouping anchor, which
 * the staff view model compares against each following item's anchor when filtering.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// ViewModel of the grouping by data type, LSTA, absence and notes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StaffGroupViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>
    {
        public LstaGroupingAnchor GroupingAnchor { get; private set; }
        public string Title { get; private set; }

        public StaffGroupViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // Notes and working hours get localized titles. Every other anchor shows the LSTA code
            // and its description, so 12 with "X" gives "12 X".
            GroupingAnchor = parameter.GetGroupingAnchor();
            Title = GroupingAnchor switch
            {
                LstaGroupingAnchor.Note => Resources["StaffPageLabelNotes"],
                LstaGroupingAnchor.WorkingHours => Resources["StaffPageLabelWorkingHours"],
                _ => $"{parameter.LSTA} {parameter.LSTABez}",
            };
        }
    }
}
