/*
 * Lays out group details inside a scroll view. When a binding context arrives, each direct child
 * of the content stack gets horizontal spacing equal to the device safe-area inset plus 12 on each
 * side. Once the view model finishes loading details, the activity indicator is removed from the
 * stack.
 */
using MvvmCross;

using ValsaVio.Core.ViewModels.Calendar.Details;

using System.Threading.Tasks;

using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public partial class GroupDetailsView : Xamarin.Forms.ScrollView
    {
        public Xamarin.Forms.Layout<Xamarin.Forms.View> ContentLayout => stackLayoutContent;
        public GroupDetailsViewModel ViewModel => (GroupDetailsViewModel)base.BindingContext;

        public GroupDetailsView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // For example, a left inset of 44 and a right inset of 0 give 56 on the left and 12 on
            // the right, with top and bottom at 0.
            var padding = new Xamarin.Forms.Thickness(
                ViewModel.DeviceInfoAdapter.SafeAreaInsets.Left + 12,
                0,
                ViewModel.DeviceInfoAdapter.SafeAreaInsets.Right + 12,
                0);

            foreach (var child in ContentLayout.Children)
            {
                if (child is Xamarin.Forms.Layout<Xamarin.Forms.View> childLayout)
                {
                    childLayout.Padding = padding;
                }
                else
                {
                    child.Margin = padding;
                }
            }
        }

        public async Task LoadDetailsAsync()
        {
            await ViewModel.LoadDetailsAsync();
            stackLayoutContent.Children.Remove(activityIndicator);
        }
    }
}
