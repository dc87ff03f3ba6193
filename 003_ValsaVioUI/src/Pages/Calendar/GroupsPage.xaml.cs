/*
 * Shows a view model's appointments in a Telerik calendar and switches to a filtered list while
 * the search bar has focus. View model property changes drive two helpers: UpdateStartEndTime fits
 * the visible hours of the day to the selected date's appointments, and InvalidateMode shows the
 * calendar, or the list and no-data form, based on search focus. OnSizeAllocated places the search
 * bar above the other three views by hand and then re-runs InvalidateMode. Handlers read
 * ViewModel, so OnViewModelSet has to run before property changes or layout reach them.
 */
using System;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [PreventMasterDetailPageGesture(true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class GroupsPage : MvxContentPage<GroupsViewModel>, IAppLifecycleObserver
    {
        /// <summary>
        /// Last laid-out size, so OnSizeAllocated can skip repeat layouts of the same size; both
        /// start at zero, so the first positive size always lays out.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public GroupsPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Day and multi-day views share one interval, read from the view model only here and
            // never updated later.
            this.calendar.DayViewSettings.TimelineInterval = this.calendar.MultiDayViewSettings.TimelineInterval = ViewModel.TimelineInterval;
        }

        public void OnStart()
        {
        }

        public void OnResume()
        {
            // Reloads data whenever the app returns from the background.
            ViewModel.RefreshCommand.Execute(null);
        }

        public void OnSleep()
        {
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // New appointments can change the hour range and, in search mode, whether the
                // no-data form shows.
                case nameof(ViewModel.DisplayedAppointments):
                    this.UpdateStartEndTime();
                    this.InvalidateMode();
                    break;
                case nameof(ViewModel.CalendarDate):
                    this.UpdateStartEndTime();
                    break;
            }
        }

        void Handle_TodayClicked(object sender, System.EventArgs e)
        {
            this.calendar.DisplayDate = DateTime.Today;
            // Unfocusing raises Handle_SearchUnfocused, which brings the calendar back.
            if (this.searchBar.IsFocused)
                this.searchBar.Unfocus();
        }

        void Handle_SwitchCalendarModeClicked(object sender, System.EventArgs e)
        {
            ViewModel.SwitchModeCommand.Execute();
            if (this.searchBar.IsFocused)
                this.searchBar.Unfocus();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Sizes of zero or less arrive before real layout; nothing is placed for them.
            if ((width <= 0d) || (height <= 0d))
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            if ((_lastWidth == width) && (_lastHeight == height))
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;
            // The search bar has a fixed height of 44 and the other three views fill the space
            // below it, overlapping each other; for a height of 800 each sits at y 44 with height
            // 756. InvalidateMode keeps the calendar from showing together with the list or the
            // no-data form.
            const int searchBarY = 44;

            AbsoluteLayout.SetLayoutFlags(this.searchBar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(this.searchBar, new Rectangle(0, 0, _lastWidth, searchBarY));

            AbsoluteLayout.SetLayoutFlags(this.calendar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(this.calendar, new Rectangle(0, searchBarY, _lastWidth, _lastHeight - searchBarY));

            AbsoluteLayout.SetLayoutFlags(this.listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(this.listView, new Rectangle(0, searchBarY, _lastWidth, _lastHeight - searchBarY));

            AbsoluteLayout.SetLayoutFlags(this.formNoData, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(this.formNoData, new Rectangle(0, searchBarY, _lastWidth, _lastHeight - searchBarY));

            // Only the list gets the left and right safe-area insets as margins.
            var insets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
            var thickness = new Thickness(insets.Left, 0, insets.Right, 0);
            this.listView.Margin = thickness;

            this.InvalidateMode();
            base.OnSizeAllocated(width, height);
        }

        void Handle_SearchFocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            this.InvalidateMode();
        }

        void Handle_SearchUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            this.InvalidateMode();
        }

        private bool IsInSelectionMode => this.searchBar.IsFocused;

        private void InvalidateMode()
        {
            if (IsInSelectionMode)
            {
                this.calendar.IsVisible = false;
                this.listView.IsVisible = true;
                // The no-data form shows on top of the list when TextFilterItems is null or empty.
                this.formNoData.IsVisible = this.ViewModel.TextFilterItems == null ? true : !this.ViewModel.TextFilterItems.Any();
            }
            else
            {
                this.listView.IsVisible = false;
                this.formNoData.IsVisible = false;
                this.calendar.IsVisible = true;
            }
        }

        void UpdateStartEndTime()
        {
            // Default visible range is 6:00 to 23:00.
            var defaultDayStartTime = new TimeSpan(6, 0, 0);
            var defaultDayEndTime = new TimeSpan(23, 0, 0);

            if (this.ViewModel.DisplayedAppointments != null)
            {
                // Keeps only appointments whose Date equals CalendarDate exactly.
                var appointmentsForSelectedDate = this.ViewModel.DisplayedAppointments.Where(next => next.Date == ViewModel.CalendarDate);
                if (appointmentsForSelectedDate.Any())
                {
                    var minTime = appointmentsForSelectedDate.Min(next => next.From);
                    var maxTime = appointmentsForSelectedDate.Max(next => next.To);
                    // The range only ever widens: appointments from 5:30 to 10:00 give 5:30 to
                    // 23:00, and one ending at 23:30 gives 6:00 to 23:30.
                    this.calendar.DayViewSettings.DayStartTime = this.calendar.MultiDayViewSettings.DayStartTime = minTime > defaultDayStartTime ? defaultDayStartTime : minTime;
                    this.calendar.DayViewSettings.DayEndTime = this.calendar.MultiDayViewSettings.DayEndTime = maxTime > defaultDayEndTime ? maxTime : defaultDayEndTime;
                    return;
                }
            }

            // With no appointments for the date, or a null list, the defaults apply.
            this.calendar.DayViewSettings.DayStartTime = this.calendar.MultiDayViewSettings.DayStartTime = defaultDayStartTime;
            this.calendar.DayViewSettings.DayEndTime = this.calendar.MultiDayViewSettings.DayEndTime = defaultDayEndTime;
        }

        void Handle_AppointmentTapped(object sender, AppointmentTappedEventArgs e)
        {
            // Only ExtendedAppointment items that wrap an AppointmentViewModel are forwarded; any
            // other appointment is ignored.
            if (e.Appointment is ExtendedAppointment<AppointmentViewModel> appointment)
            {
                ViewModel.SelectGroupItemCommand.Execute(appointment.ViewModel);
            }
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, and that call
            // returns here.
            if (e.SelectedItem == null)
                return;
            else
            {
                // The item is saved before the selection is cleared, so the same row can be tapped
                // again.
                var selectedItem = e.SelectedItem;
                ((ListView)sender).SelectedItem = null;

                if (selectedItem is AppointmentViewModel selectedItemViewModel)
                {
                    ViewModel.SelectFilterItemCommand.Execute(selectedItemViewModel);
                    // Leaving the search bar ends search mode through Handle_SearchUnfocused.
                    this.searchBar.Unfocus();
                }
            }
        }
    }
}
