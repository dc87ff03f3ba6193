/*
 * Shows construction-site details in a scrolling view: when a view model is bound, each content
 * child is inset by the device's safe-area edges, and once details load the activity indicator is
 * removed.
 */
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Details;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public partial class ConstructionSiteDetailsView : ScrollView
    {
        public Layout<View> ContentLayout => stackLayoutContent;

        public ConstructionSiteDetailsViewModel ViewModel
        {
            get => (ConstructionSiteDetailsViewModel)BindingContext;
        }

        public ConstructionSiteDetailsView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var safeInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            // Adds 12 to each side inset, with no top or bottom padding; for example, a left inset
            // of 44 gives 56.
            var padding = new Thickness(safeInsets.Left + 12, 0, safeInsets.Right + 12, 0);
            foreach (View view in ContentLayout.Children)
            {
                // Only layouts have Padding, so other views are shifted by Margin instead.
                if (view is Layout<View> layout)
                {
                    layout.Padding = padding;
                    continue;
                }
                view.Margin = padding;
            }
        }

        public async Task LoadDetailsAsync()
        {
            await ViewModel.LoadDetailsAsync();
            // Runs only after loading completes, so a failed load leaves the indicator showing.
            stackLayoutContent.Children.Remove(activityIndicator);
        }
    }
}
