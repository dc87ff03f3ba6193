/*
 * A popup page bound to CalendarModeSelectorViewModel that resizes its content frame each time the
 * page is given a size.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using ValsaVio.Core.ViewModels.Calendar;

namespace ValsaVio.UI.Pages.Calendar
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class CalendarModeSelectorPage : MvxPopupPage<CalendarModeSelectorViewModel>
	{
		public CalendarModeSelectorPage()
		{
			InitializeComponent();
		}

		protected override void OnSizeAllocated (double width, double height)
		{
			// Non-positive sizes are skipped, so the frame keeps its last width.
			if (width > 0 && height > 0)
			{
				// Above 500 the width is fixed at 450; otherwise it is 80% of the page, so 400
				// gives 320.
				if (width > 500)
				{
					this.frameContent.WidthRequest = 450;
				} else
				{
					this.frameContent.WidthRequest = width * 0.8;
				}
			}

			base.OnSizeAllocated (width, height);
		}
	}
}
