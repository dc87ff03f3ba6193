/*
 * Sizes a popup's framed content to the page on each size allocation, with a fixed width on wide
 * pages and a height that fits the details content but is capped. The last allocated size is kept
 * so repeated identical allocations do no resize work.
 */
using System;
using MvvmCross;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using ValsaVio.Core.ViewModels.Calendar.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class InventoryDetailsTabletPage : MvxPopupPage<InventoryDetailsViewModel>
    {
        private double _lastWidth;
        private double _lastHeight;

        public InventoryDetailsTabletPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes carry no usable layout, so only base runs.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);

                return;
            }

            // Unchanged sizes skip the resize once the height is capped, but base still runs.
            if (_lastWidth == width && _lastHeight == height && frameContent.HeightRequest > 0)
            {
                base.OnSizeAllocated(width, height);

                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Example: a width of 400 gives 320, and any width over 500 gives 450.
            if (width > 500)

            {
                frameContent.WidthRequest = 450;
            }
            else
            {
                frameContent.WidthRequest = width * 0.8;
            }

            // Example: height 1000 with 600 content, 50 toolbar and 20 padding gives min(800, 670)
            // = 670; -1 leaves height unset so the next allocation retries.
            frameContent.HeightRequest = inventoryDetailsView.Height > 0
                ? Math.Min(height * 0.8, inventoryDetailsView.Height + layoutToolbar.HeightRequest + inventoryDetailsContainer.Padding.VerticalThickness)
                : -1;

            base.OnSizeAllocated(width, height);
        }
    }
}
