/*
 * Chooses an appointment's template from its IsAllDay flag: all-day appointments get AllDay, and
 * every appointment with the flag false gets NotAllDay.
 */
using MvvmCross;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar
{
	[Preserve(AllMembers = true)]
	public class AppointmentTemplateSelector : DataTemplateSelector
	{
		public DataTemplate AllDay { get; set; }

		public DataTemplate NotAllDay { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if ((item as Appointment).IsAllDay)
			{
				return AllDay;
			}
			return NotAllDay;
		}
	}
}
