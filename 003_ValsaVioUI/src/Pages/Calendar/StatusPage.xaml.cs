/*
 * Shows a popup page bound to StatusViewModel and resizes its content frame to fit the width it is
 * given each time layout assigns a size.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    using ValsaVio.Core.ViewModels.Calendar;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class StatusPage : MvxPopupPage<StatusViewModel>
    {
        public StatusPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Skips sizes that are not yet positive, so the frame never gets a zero or negative
            // width.
            if (width > 0 && height > 0)
            {
                // Wide screens cap the frame at 450; narrower ones use 80% of the width, e.g. 400
                // gives 320.
                if (width > 500)
                {
                    frameContent.WidthRequest = 450;
                }
                else
                {
                    frameContent.WidthRequest = width * 0.8;
                }
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
