/*
 * Reuses CalendarPage unchanged, shown as the detail pane of a master-detail layout and wrapped in
 * a navigation page.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;

namespace ValsaVio.UI.Pages.Calendar
{
	[Preserve(AllMembers = true)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public class StaffCalendarPage : CalendarPage
	{
	}
}
