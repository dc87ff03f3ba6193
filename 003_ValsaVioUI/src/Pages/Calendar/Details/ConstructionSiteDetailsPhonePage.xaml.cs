/*
 * Phone page that shows construction-site details in the detail area of a master-detail layout,
 * wrapped in a navigation page. On each new positive size it pads layouts, or sets margins on
 * other views, among the embedded details view's children, using the safe-area side insets plus
 * 12. Each time the page appears, it starts the details load without awaiting it.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.ViewModels.Calendar.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class ConstructionSiteDetailsPhonePage : MvxContentPage<ConstructionSiteDetailsViewModel>
    {
        public ConstructionSiteDetailsPhonePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// These hold the last size that was applied, so the insets are recomputed only when the
        /// size actually changes.
        /// </summary>
        double _lastWidth;
        double _lastHeight;
        protected override void OnSizeAllocated(double width, double height)
        {
            // A non-positive size goes straight to base without updating the cached size or the
            // insets.
            if(width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            if(_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            _lastWidth = width;
            _lastHeight = height;

            // Add insets to children
            var safeArea = this.ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            var padding = new Thickness(safeArea.Left + 12, 0, safeArea.Right + 12, 0);

            foreach(var child in this.constructionSiteDetailsView.ContentLayout.Children)
            {
                if(child is Layout<View> childAsLayout)
                {
                    childAsLayout.Padding = padding;
                }
                else
                {
                    child.Margin = padding;
                }
            }

            // It is important to call base after adjusting the layout
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The task is discarded so OnAppearing does not wait for it, and the load starts again
            // on every appearance.
            this.constructionSiteDetailsView.LoadDetailsAsync().DiscardTask();
        }
    }
}
