/*
 * Shows appointment details as a popup page whose content frame is resized from each new positive
 * page size, and starts loading the details when the page appears.
 */
using MvvmCross;
using Rg.Plugins.Popup.Pages;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.Core.Helpers;
using Xamarin.Forms.Xaml;


namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class AppointmentDetailsTabletPage : MvxPopupPage<AppointmentDetailsViewModel>
    {
        private double _lastWidth;
        private double _lastHeight;

        public AppointmentDetailsTabletPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes go only to the base, leaving the frame and the stored size
            // unchanged.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // A repeated size is skipped, so the frame's size requests are not set again.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Above 500 the width is fixed at 450; otherwise it is 80 percent, e.g. width 400
            // gives 320.
            if (width > 500)
            {
                frameContent.WidthRequest = 450;
            }
            else
            {
                frameContent.WidthRequest = width * 0.8;
            }

            // Height is always half the page, e.g. 900 gives 450.
            frameContent.HeightRequest = height * 0.5;

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The load task is handed to DiscardTask, not awaited here.
            TaskExtensions.DiscardTask(appointmentDetailsView.LoadDetailsAsync());
        }
    }
}
