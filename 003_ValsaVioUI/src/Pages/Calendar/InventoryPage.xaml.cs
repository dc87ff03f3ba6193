/*
 * Shows inventory items on a day or multi-day calendar with a search bar above it, and swaps the
 * calendar for a list or a no-data form while the search bar has focus. View model property
 * changes adjust the calendar's visible hours and visibility, and size changes place the four
 * child views by absolute bounds before reapplying visibility. Taps on appointments or list rows
 * are passed to view model commands. Property changes reach the page only after OnViewModelSet
 * subscribes to them.
 */
using System;
using System.Linq;
using Telerik.XamarinForms.Input;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [PreventMasterDetailPageGesture(true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class InventoryPage : MvxContentPage<InventoryViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Size from the last layout pass; OnSizeAllocated compares against it to skip
        /// repositioning when the size is unchanged. Both start at 0, so the first positive size
        /// always positions the children.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        /// <summary>
        /// Search mode is not stored separately but read from focus, so each focus change must be
        /// followed by InvalidateMode to update visibility.
        /// </summary>
        private bool IsInSelectionMode => searchBar.IsFocused;

        public InventoryPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            
            // Day and multi-day views share one interval, read once here; the PropertyChanged
            // switch below does not handle TimelineInterval, so later changes to it are not
            // applied.
            calendar.DayViewSettings.TimelineInterval = calendar.MultiDayViewSettings.TimelineInterval = ViewModel.TimelineInterval;
        }

        #region IAppLifecycleObserver

        public void OnStart()
        {
        }

        public void OnResume()
        {
            // Reloads the view model's data each time the app comes back to the foreground.
            ViewModel.RefreshCommand.Execute(null);
        }

        public void OnSleep()
        {
        }

        #endregion


        #region ViewModel

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // New items can widen the visible hours and change whether the no-data form shows,
                // so both are recomputed; a date change only affects the hours.
                case nameof(ViewModel.InventoryItems):
                    UpdateStartEndTime();
                    InvalidateMode();
                    break;

                case nameof(ViewModel.CalendarDate):
                    UpdateStartEndTime();
                    break;
            }
        }

        #endregion

        #region Events

        private void Handle_TodayClicked(object sender, EventArgs e)
        {
            calendar.DisplayDate = DateTime.Today;

            // Unfocusing leaves search mode, since IsInSelectionMode reads the search bar's focus.
            if (searchBar.IsFocused)
            {
                searchBar.Unfocus();
            }
        }

        private void Handle_SwitchCalendarModeClicked(object sender, EventArgs e)
        {
            ViewModel.SwitchModeCommand.Execute(null);

            if (searchBar.IsFocused)
            {
                searchBar.Unfocus();
            }
        }
        #endregion

        #region Layout

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes go to the base without positioning children or updating the
            // cached size.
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

            // The other three views fill the height below the bar; for a 600-high page they get y
            // 44 and height 556.
            double searchBarHeight = 44;

            {
                // Flags None makes the bounds absolute units rather than proportions of the
                // layout.
                AbsoluteLayout.SetLayoutFlags(searchBar, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(searchBar,
                    new Rectangle(0, 0, _lastWidth, searchBarHeight));
            }
            {
                // Calendar, list and no-data form share the same rectangle and overlap;
                // InvalidateMode decides which are visible.
                AbsoluteLayout.SetLayoutFlags(calendar, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(calendar,
                    new Rectangle(0, searchBarHeight, _lastWidth, _lastHeight - searchBarHeight));
            }
            {
                AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(listView,
                    new Rectangle(0, searchBarHeight, _lastWidth, _lastHeight - searchBarHeight));
            }
            {
                AbsoluteLayout.SetLayoutFlags(formNoData, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(formNoData,
                    new Rectangle(0, searchBarHeight, _lastWidth, _lastHeight - searchBarHeight));
            }

            // Only the list gets the device's left and right safe-area insets, as its margin.
            var safeAreaInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            var cardLeftRightMargin = new Thickness(safeAreaInsets.Left, 0, safeAreaInsets.Right, 0);
            listView.Margin = cardLeftRightMargin;

            InvalidateMode();

            base.OnSizeAllocated(width, height);
        }

        #endregion

        #region Search

        private void Handle_SearchFocused(object sender, FocusEventArgs e)
        {
            InvalidateMode();
        }

        private void Handle_SearchUnfocused(object sender, FocusEventArgs e)
        {
            InvalidateMode();
        }
        #endregion

        private void InvalidateMode()
        {
            // In search mode the list replaces the calendar, and the no-data form is shown over it
            // when TextFilterItems is null or empty.
            if (IsInSelectionMode == true)
            {
                calendar.IsVisible = false;
                listView.IsVisible = true;
                formNoData.IsVisible = ViewModel.TextFilterItems == null || !ViewModel.TextFilterItems.Any();
            }
            else
            {
                listView.IsVisible = false;
                formNoData.IsVisible = false;
                calendar.IsVisible = true;
            }
        }

        private void UpdateStartEndTime()
        {
            // Default visible window, 06:00 to 23:00, which item times can only widen.
            TimeSpan startTimeMinimum = new TimeSpan(6, 00, 0);
            TimeSpan endTimeMaximum = new TimeSpan(23, 00, 0);

            if (ViewModel.InventoryItems != null)
            {
                // Only items whose Date equals CalendarDate exactly count toward the window.
                var filteredItems = ViewModel.InventoryItems.Where(next => next.Date == ViewModel.CalendarDate);
                if (filteredItems.Any())
                {
                    var startTime = filteredItems.Min(next => next.From);
                    var endTime = filteredItems.Max(next => next.To);

                    // Start is the earlier of 06:00 and the earliest From: 05:30 gives 05:30,
                    // 08:00 gives 06:00.
                    calendar.DayViewSettings.DayStartTime = calendar.MultiDayViewSettings.DayStartTime = startTime > startTimeMinimum
                        ? startTimeMinimum
                        : startTime;

                    // End is the later of 23:00 and the latest To: 23:30 gives 23:30, 18:00 gives
                    // 23:00.
                    calendar.DayViewSettings.DayEndTime = calendar.MultiDayViewSettings.DayEndTime = endTime > endTimeMaximum
                        ? endTime
                        : endTimeMaximum;
                    return;
                }
            }

            // Reached with no items or none on the selected date.
            calendar.DayViewSettings.DayStartTime = calendar.MultiDayViewSettings.DayStartTime = startTimeMinimum;

            calendar.DayViewSettings.DayEndTime = calendar.MultiDayViewSettings.DayEndTime = endTimeMaximum;
        }

        private void Handle_AppointmentTapped(object sender, AppointmentTappedEventArgs e)
        {
            // Only appointments that wrap an InventoryItemViewModel are forwarded; any other
            // appointment is ignored.
            if (e.Appointment is ExtendedAppointment<InventoryItemViewModel> extendedAppointment)
            {
                ViewModel.SelectInventoryCommand.Execute(extendedAppointment.ViewModel);
            }
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, which this check
            // ignores.
            if (e.SelectedItem == null)
            {
                return;
            }

            // The item is kept before clearing the selection, so the same row can be tapped again
            // later.
            object selectedItem = e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            if (selectedItem is InventoryItemViewModel viewModel)
            {
                ViewModel.SelectFilterItemCommand.Execute(viewModel);

                // Leaves search mode after a choice, which shows the calendar again.
                searchBar.Unfocus();
            }
        }
    }
}
