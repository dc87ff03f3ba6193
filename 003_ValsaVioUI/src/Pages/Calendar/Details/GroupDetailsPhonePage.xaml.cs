/*
 * Pads the children of the group details view's content layout horizontally, using the device's
 * safe-area insets plus 12 on each side, whenever the page gets a new positive size. It also
 * starts loading the details each time the page appears. The last applied size is cached so that
 * repeated allocations of the same size skip the re-padding. ViewModel must already be set by the
 * first positive size, because its DeviceInfoAdapter is read then.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.Device;
using ValsaVio.Core.ViewModels.Calendar.Details;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details {
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class GroupDetailsPhonePage {
        private double _lastWidth;
        private double _lastHeight;

        public GroupDetailsPhonePage() {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height) {
            // Non-positive sizes are passed to the base without being cached, so the first real
            // size still triggers padding.
            if (width <= 0 || height <= 0) {
                base.OnSizeAllocated(width, height);
                return;
            }

            if (_lastWidth == width && _lastHeight == height) {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            Thickness<float> safeInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            // The vertical padding stays 0. For example, a left inset of 44 and a right inset of 0
            // give Thickness(56, 0, 12, 0).
            Thickness padding = new Thickness(safeInsets.Left + 12, 0, safeInsets.Right + 12, 0);
            foreach (View child in groupDetailsView.ContentLayout.Children) {
                switch (child) {
                    // Layouts take the inset as inner Padding, while any other view gets it as
                    // outer Margin.
                    case Layout<View> layout:
                        layout.Padding = padding;
                        break;
                    default:
                        child.Margin = padding;
                        break;
                }
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // The load is not awaited, so OnAppearing returns at once, and it runs again on every
            // appearance.
            groupDetailsView.LoadDetailsAsync().DiscardTask();
        }
    }
}
