/*
 * Content view that indents its stacked content by the device's horizontal safe-area insets
 * whenever a binding context is set.
 */
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.UI.Pages.Calendar.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public partial class InventoryDetailsView : ContentView
    {
        public Layout<View> ContentLayout => stackLayoutContent;

        public InventoryDetailsView()
        {
            InitializeComponent();
        }

        public InventoryDetailsViewModel ViewModel => (InventoryDetailsViewModel) BindingContext;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The cast requires BindingContext to be an InventoryDetailsViewModel.
            var insets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            // With a left inset of 44 and a right inset of 0, this gives 56 left and 12 right.
            // Only direct children are adjusted: layouts through Padding, other views through
            // Margin.
            var padding = new Thickness(insets.Left + 12, 0, insets.Right + 12, 0);
            foreach (var child in ContentLayout.Children)
                if (child is Layout<View> layout)
                    layout.Padding = padding;
                else
                    child.Margin = padding;
        }
    }
}
