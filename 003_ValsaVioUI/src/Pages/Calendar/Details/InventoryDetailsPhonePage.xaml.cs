/*
 * Shows inventory details as a detail page wrapped in a navigation page. On each new non-empty
 * size it re-applies horizontal spacing of safe-area inset plus 12 to the direct children of the
 * embedded details view's content layout. It remembers the last size, so repeated allocations of
 * the same size do nothing extra.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using ValsaVio.Core.ViewModels;
using ValsaVio.Core.ViewModels.Calendar.Details;

using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class InventoryDetailsPhonePage : MvxContentPage<InventoryDetailsViewModel>
    {
        private double _lastWidth;
        private double _lastHeight;

        public InventoryDetailsPhonePage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes neither apply padding nor update the remembered size; they
            // only reach the base call.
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

            var padding = new Xamarin.Forms.Thickness(
                ViewModel.DeviceInfoAdapter.SafeAreaInsets.Left + 12,
                0,
                ViewModel.DeviceInfoAdapter.SafeAreaInsets.Right + 12,
                0);
            foreach (var child in inventoryDetailsView.ContentLayout.Children)
            {
                // Layouts take the value as Padding so their own children move inward, while other
                // views take it as Margin.
                if (child is Xamarin.Forms.Layout<Xamarin.Forms.View> childLayout)
                {
                    childLayout.Padding = padding;
                }
                else
                {
                    child.Margin = padding;
                }
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
