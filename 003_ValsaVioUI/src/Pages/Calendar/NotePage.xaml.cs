/*
 * Shows a note view model as a popup and fits its content frame to the page width each time the
 * page is sized.
 */
using MvvmCross;
using Rg.Plugins.Popup.Pages;
using ValsaVio.Core;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.ViewModels.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class NotePage : MvxPopupPage<NoteViewModel>
    {
        public NotePage()
        {
            InitializeComponent();
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            // Sizes that are zero or negative are ignored, so the frame keeps its last width.
            if (width > 0 && height > 0)
            {

                // For example, width 600 gives 450, while width 400 gives 320 (80%).
                if (width > 500)
                {
                    frameContent.WidthRequest = 450;
                } else
                {
                    frameContent.WidthRequest = width * 0.8;
                }
            }

            base.OnSizeAllocated(width, height);
        }

    }
}
