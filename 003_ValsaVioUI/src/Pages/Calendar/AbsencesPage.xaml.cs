/*
 * Shows a calendar page of absences, with a list, a no-data form and a box view laid out below the
 * calendar header. The header height depends on the platform and, in one case, on orientation. The
 * view model is refreshed each time the app resumes. The Today button moves the calendar back to
 * the current date. List selection is cleared at once, so rows act as taps rather than staying
 * selected.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Helpers;
using ValsaVio.UI.Views;

namespace ValsaVio.UI.Pages.Calendar
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [PreventMasterDetailPageGesture(true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    public partial class AbsencesPage : MvxContentPage<AbsencesViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Last size that was laid out, so the overlay bounds are rebuilt only when the size really
        /// changes.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public AbsencesPage()
        {
            InitializeComponent();
        }

        // The group header is the title cell of AbsencesPage.GroupCell; the absence row is built by
        // AbsenceTemplateLoader in AbsencesPage.AbsenceCell, which resolves its resources through
        // parentValues (the page carries them once InitializeComponent ran).
        private object LoadAbsenceGroupDataTemplate() => CreateTitleCellTemplate().CreateContent();

        /// <summary>
        /// The loader gets this page both as root and as the single parent value.
        /// </summary>
        private object LoadAbsenceDataTemplate() => new AbsenceTemplateLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate();

        internal sealed partial class AbsenceTemplateLoader
        {
            internal object[] parentValues;
            internal AbsencesPage root;
        }

        public void OnStart() { }

        /// <summary>
        /// Needs ViewModel to be bound by the time the app resumes; the command is run with no
        /// parameter.
        /// </summary>
        public void OnResume() => ViewModel.RefreshCommand.Execute(null);

        public void OnSleep() { }

        private void Handle_TodayClicked(object sender, EventArgs e) => calendar.DisplayDate = DateTime.Today;

        protected override void OnSizeAllocated(double width, double height)
        {

            // Zero or negative sizes come before real layout; they leave both the cache and the
            // bounds untouched.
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

            // The second function picks 100 when wider than tall, else 137; for example 400x700
            // gives 137, so the views start at y=137 and are 563 high.
            var calendarHeaderHeight = this.OnPlatform<Func<int>>(() => 100, () => _lastWidth > _lastHeight ? 100 : 137)();


            // Flags None makes the bounds absolute units rather than proportions of the layout.
            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, calendarHeaderHeight, _lastWidth, _lastHeight - calendarHeaderHeight));

            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, calendarHeaderHeight, _lastWidth, _lastHeight - calendarHeaderHeight));

            AbsoluteLayout.SetLayoutFlags(formNoData, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(formNoData, new Rectangle(0, calendarHeaderHeight, _lastWidth, _lastHeight - calendarHeaderHeight));

            // Only the left and right safe-area insets are used, and only on the list and the
            // no-data form.
            var insets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

            Thickness newBoundsLeftRight = new Thickness(insets.Left, 0, insets.Right, 0);

            listView.Margin = formNoData.Margin = newBoundsLeftRight;

            base.OnSizeAllocated(width, height);
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null raises ItemSelected again with null, and this return
            // stops that second pass.
            if (e.SelectedItem == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
