/*
 * The code-behind for the staff calendar page sets up the page once its view model is attached,
 * then reacts to user actions. Setup sizes the list for the platform, sets the translated title,
 * binds the orientation properties to the view model and registers the page for app lifecycle
 * events. After registration, resuming the app calls UpdateRefreshModel. The remaining methods
 * toggle view model filters, show the filter grid, or open the calendar and detail views.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.Models.Backend.Calendar;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [PreventMasterDetailPageGesture(true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class StaffPage : MvxContentPage<StaffViewModel>, IAppLifecycleObserver
    {
        protected override void OnViewModelSet()
        {
            // The ternary inside each case settles the span: 5 rows on Android, 4 on iOS. On any
            // other platform ListScroller keeps the span set in XAML.
            switch (Device.RuntimePlatform)
            {
                case Device.Android: Grid.SetRowSpan(ListScroller, Device.RuntimePlatform == Device.iOS ? 4 : 5); break;
                case Device.iOS: Grid.SetRowSpan(ListScroller, Device.RuntimePlatform == Device.iOS ? 4 : 5); break;
            }

            Title = Core.Extensions.StringExtension.Translate("page.title.staff");

            // Each binding names a view model property by string and sets ViewModel as the
            // explicit Source, so a renamed property silently stops updating the page.
            SetBinding(DeviceOrientationExtProperty, new Binding("DeviceOrientation") { Source = ViewModel });
            SetBinding(ViewOrientationModelExtProperty, new Binding("ViewOrientationModel") { Source = ViewModel });

            // Only an App instance can register the page, so OnAppResume is never called under any
            // other Application type.
            if (Application.Current is App app)
                app.AddAppLifecycleObserver(this);
        }

        #region Lifecycle

        /// <summary>
        /// Start and sleep take no action; only resume refreshes.
        /// </summary>
        public void OnAppStart()
        {
        }
        public void OnAppSleep()
        {
        }
        public void OnAppResume()
        {
            UpdateRefreshModel();
        }

        #endregion

        #region Trigger

        /// <summary>
        /// selecting timerange -> show filter
        /// </summary>
        public void ShowFilterCommand()
        {
            GridShowFilter.IsVisible = true;
        }

        /// <summary>
        /// opens the calendar page
        /// </summary>
        public void NavToEventsCommand()
        {
            ViewModel.OpenPage(typeof(CalendarPage));
        }

        /// <summary>
        /// attendee only off
        /// </summary>
        public void OnlyOnDutyToCommand()
        {
            // Each call flips the flag, so two taps restore the earlier filter.
            ViewModel.OnlyOnDuty = !ViewModel.OnlyOnDuty;
        }

        /// <summary>
        /// attendee only mine
        /// </summary>
        public void OnlyMineCommand()
        {
            ViewModel.OnlyMine = !ViewModel.OnlyMine;
        }

        /// <summary>
        /// show one active details
        /// </summary>
        /// <param name="model"></param>
        public void ShowDetailsCommand(PlanningAppointment model)
        {
            ViewModel.OpenDetailPage(model);
        }

        #region Detail-bubble

        public void ShowStatusCommand(PlanningAppointment model)
        {
            // While Models.HasOpenanymodal is true, the tap is ignored and no detail opens.
            if (Models.HasOpenanymodal)
                return;

            ViewModel.OpenDetailCommand(model, 1); // status
        }

        /// <summary>
        /// open note
        /// </summary>
        /// <param name="model"></param>
        public void ShowNoteCommand(PlanningAppointment model)
        {
            // Same guard as the status bubble, so a note cannot open while a modal is open.
            if (Models.HasOpenanymodal)
                return;

            ViewModel.OpenDetailCommand(model, 2); // note
        }

        #endregion

        #endregion
    }
}
