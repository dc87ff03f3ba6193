/*
 * Code-behind for a staff calendar page that lays out its views by hand and forwards user actions
 * to the view model. When the app resumes, the page runs the view model's refresh command. On each
 * new size it places the search bar and calendar in an absolute layout, with the box, list and
 * no-data views stacked under the calendar header. Tapping a staff row clears the selection and
 * runs the command that opens that employee.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Views;
using ValsaVio.Core.ViewModels;
using ValsaVio.UI.Helpers;

namespace ValsaVio.UI.Pages.Calendar
{
    public partial class StaffPage : MvxContentPage<StaffViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Last size laid out, so a repeated call with the same size skips the layout; the header
        /// height also reads it to tell landscape from portrait.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public StaffPage()
        {
            InitializeComponent();
        }
        
        public void OnStart()
        {
        }

        public void OnResume()
        {
            // Reloads the page's data whenever the app comes back from the background.
            ViewModel.RefreshCommand.Execute(null);
        }

        public void OnSleep()
        {
        }
        
        private void Handle_TodayClicked(object sender, EventArgs e)
        {
            calendar.DisplayDate = DateTime.Today;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes are passed to the base class without being stored, so the next
            // real size always triggers a full layout.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            
            // Every early return still calls the base method, so normal layout goes on and only
            // the bound calculations are skipped.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;
            
            // informationen: https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/layouts/absolute-layout#sizing-and-positioning-elements-proportionally

            var searchBarHeight = 44;

            // The first delegate is used on iOS and the second on Android, where the header is
            // taller in portrait (137) than in landscape (100). With a search bar 44 high and a
            // height of 800 in portrait, the list starts at 181 and is 619 high.
            var calendarHeaderHeight = this.OnPlatform<Func<int>>(() => 100, () => _lastWidth > _lastHeight ? 100 : 137)();

            // With no flags, all bounds are absolute units rather than proportions. For example,
            // at 400 by 800 in Android portrait, the calendar gets (0, 44, 400, 756).
            AbsoluteLayout.SetLayoutFlags(searchBar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(searchBar, new Rectangle(0, 0, _lastWidth, searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(calendar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(calendar, new Rectangle(0, searchBarHeight, _lastWidth, _lastHeight -  searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(formNoData, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(formNoData, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            // Only the left and right safe-area insets become margins, on the list and the no-data
            // view alone.
            var newInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

            var margin = new Thickness(newInsets.Left, 0, newInsets.Right, 0);

            this.listView.Margin = this.formNoData.Margin = margin;
            
            base.OnSizeAllocated(width, height);
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem;

            // Clearing the selection below raises this event again with null, and this return ends
            // that second call.
            if (selectedItem == null) return;

            var listView = (ListView)sender;

            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;

            // Items of any other type are deselected without opening anything.
            if (selectedItem is StaffItemViewModel staffItemViewModel)
            {
                ViewModel.OpenEmployeeCommand.Execute(staffItemViewModel);
            }
        }
    }
}
