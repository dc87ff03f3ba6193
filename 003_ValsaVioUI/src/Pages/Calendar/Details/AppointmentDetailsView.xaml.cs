/*
 * Scrollable details view that gives each child of its content stack the safe-area side insets
 * whenever the binding context changes, and removes its loading indicator once the view model has
 * loaded. Both members read the view model through the binding context, which the cast requires to
 * be an AppointmentDetailsViewModel.
 */
using System.Threading.Tasks;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar.Details
{
    [Preserve(AllMembers = true)]
    public partial class AppointmentDetailsView : ScrollView
    {
        public AppointmentDetailsView()
        {
            this.InitializeComponent();
        }

        public Layout<View> ContentLayout => this.stackLayoutContent;

        public AppointmentDetailsViewModel ViewModel => (AppointmentDetailsViewModel) this.BindingContext;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Add insets to children
            var safeArea = this.ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            // Only horizontal insets are set: a left inset of 44 and a right inset of 0 give
            // padding 56,0,12,0.
            var padding = new Thickness(safeArea.Left + 12, 0, safeArea.Right + 12, 0);

            foreach (var child in this.ContentLayout.Children)
            {
                // Layouts take the inset as Padding and other views as Margin, replacing any value
                // set in XAML.
                if (child is Layout<View> childAsLayout)
                {
                    childAsLayout.Padding = padding;
                }
                else
                {
                    child.Margin = padding;
                }
            }
        }

        public async Task LoadDetailsAsync()
        {
            await this.ViewModel.LoadDetailsAsync();

            // Hide loading indicator
            this.stackLayoutContent.Children.Remove(this.activityIndicator);
        }
    }
}
