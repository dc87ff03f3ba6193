/*
 * Lays out and drives a calendar page of construction sites: a search bar, a calendar, and a list,
 * cover box and no-data form stacked over the calendar's day area. OnSizeAllocated positions all
 * five views in absolute units and reapplies this only when the size changes. As an app lifecycle
 * observer, the page refreshes its view model on resume. Tapping a list row opens that site's
 * details and clears the selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using ValsaVio.Core.ViewModels.Calendar;
using System;
using ValsaVio.UI.Helpers;
using ValsaVio.UI.Views;
using ValsaVio.Core.Models.Device;
using System.Globalization;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Telerik.XamarinForms.Input;

namespace ValsaVio.UI.Pages.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [PreventMasterDetailPageGesture(true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    [Preserve(AllMembers = true)]
    public partial class ConstructionSitesPage : MvxContentPage<ConstructionSitesViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Last laid-out size; both start at 0, so the first positive size always triggers layout.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;
        #region Constructor

        public ConstructionSitesPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Lyfecycle

        public void OnStart()
        {
        }

        public void OnResume()
        {
            // Assumes ViewModel is already bound when the app resumes; the command gets no
            // parameter.
            ViewModel.RefreshCommand.Execute(null);
        }

        public void OnSleep()
        {
        }

        #endregion

        #region Events

        private void Handle_TodayClicked(object sender, EventArgs e)
        {
            // Moves the calendar back to today's date without changing any selection.
            calendar.DisplayDate = DateTime.Today;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes occur before a real layout pass, so no bounds are computed from
            // them.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Repeated allocations of the same size skip recomputing bounds.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            int searchBarHeight = 44;
            // The calendar fills everything below the 44-unit search bar, but its header strip is
            // left visible: list, cover and no-data form start lower, at calendarHeaderHeight +
            // 44 (e.g. 144, or 181 on the second platform in portrait), hiding the calendar's
            // empty day view.
            int calendarHeaderHeight = this.OnPlatform<Func<int>>(() => 100, () => _lastWidth > _lastHeight ? 100 : 137)();

            // Flags of None make the bounds absolute units rather than proportions of the layout.
            AbsoluteLayout.SetLayoutFlags(searchBar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(searchBar, new Rectangle(0, 0, _lastWidth, searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(calendar, AbsoluteLayoutFlags.None);
            // The calendar takes the full height below the search bar, e.g. 800 high gives 756.
            AbsoluteLayout.SetLayoutBounds(calendar, new Rectangle(0, searchBarHeight, _lastWidth, _lastHeight - searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.None);
            // Cover, list and no-data form share one rectangle; with height 800 and a 100-unit
            // header it starts at y=144 and is 656 high.
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            AbsoluteLayout.SetLayoutFlags(formNoData, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(formNoData, new Rectangle(0, calendarHeaderHeight + searchBarHeight, _lastWidth, _lastHeight - calendarHeaderHeight - searchBarHeight));

            Thickness<float> safeArea = ViewModel.DeviceInfoAdapter.SafeAreaInsets;

            // Only the left and right safe-area insets are applied, keeping rows clear of side
            // cutouts.
            Thickness insets = new Thickness(safeArea.Left, 0, safeArea.Right, 0);
            listView.Margin = formNoData.Margin = insets;

            base.OnSizeAllocated(width, height);
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var selectedItem = e.SelectedItem;
            ((ListView)sender).SelectedItem = null;
            if (selectedItem is ConstructionSiteItemViewModel item)
            {
                // Selected items of any other type are ignored.
                ViewModel.OpenDetailsCommand.Execute(item);
            }
        }
        #endregion
    }
}
