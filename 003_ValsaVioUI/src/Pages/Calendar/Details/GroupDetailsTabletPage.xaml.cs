/*
 * Tablet popup page for group details that sizes its content frame to the space it is given and
 * starts loading the details view when it appears. Frame sizing runs only for a positive size that
 * differs from the last one handled. The load is started but not awaited.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.ViewModels.Calendar.Details;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class GroupDetailsTabletPage : MvxPopupPage<GroupDetailsViewModel>
    {
        /// <summary>
        /// Last size handled, so repeated calls with the same size skip resizing.
        /// </summary>
        private double _lastWidth = 0;
        private double _lastHeight = 0;

        public GroupDetailsTabletPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Sizes of zero or below are passed to base without changing the frame or the stored
            // size.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Update the frame layout if the width is greater than 500 then set width to 450 else set
            // 80% of the width
            if (width > 500)
            {
                frameContent.WidthRequest = 450;
            }
            else
            {
                // For example, a width of 400 gives a frame width of 320.
                frameContent.WidthRequest = width * .8;
            }

            frameContent.HeightRequest = height * .5;

            // Calling base method
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing returns before the details finish loading.
            groupDetailsView.LoadDetailsAsync().DiscardTask();
        }
    }
}
