/*
 * Keeps the appointment details content clear of the device's safe-area edges and starts loading
 * the details when the page appears. Each time the page gets a new positive size, it pads every
 * child of the details view's content layout horizontally by the safe-area inset plus 12.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.Core.Models.Device;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class AppointmentDetailsPhonePage
    {
        /// <summary>
        /// Last size the insets were applied for; both start at zero, so the first positive size
        /// always applies them.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public AppointmentDetailsPhonePage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if(width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            // An unchanged size skips reapplying insets on repeated layout passes.
            if(_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            _lastWidth = width;
            _lastHeight = height;
            Thickness<float> safeAreaInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            // For example, a left inset of 44 gives 56 on the left, with top and bottom left at 0.
            Xamarin.Forms.Thickness thickness = new Xamarin.Forms.Thickness(safeAreaInsets.Left + 12, 0, safeAreaInsets.Right + 12, 0);
            foreach (var child in appointmentDetailsView.ContentLayout.Children)
            {
                // Layouts take the inset as Padding, other views as Margin.
                if (child is Xamarin.Forms.Layout<Xamarin.Forms.View> layout)
                {
                    layout.Padding = thickness;
                }
                else
                {
                    child.Margin = thickness;
                }
            }
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load is handed to DiscardTask rather than awaited.
            appointmentDetailsView.LoadDetailsAsync().DiscardTask();
        }
    }
}
