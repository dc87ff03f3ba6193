using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using ValsaVio.Core.Messenger;
using ValsaVio.Core.Service.Contracts;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Effects;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StackLayout = Xamarin.Forms.StackLayout;

namespace ValsaVio.UI.Pages.Calendar
{
    [ValsaVio.UI.Views.PreventMasterDetailPageGesture(true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class StaffPage : MvxContentPage<StaffViewModel>, IAppLifecycleObserver
    {
        public StaffPage()
        {
            InitializeComponent();

            calendar.VisibleDatesChanged += Calendar_OnVisibleDateChanged;
            listView.ChildAdded += ListView_OnChildAdded;
            MvxNotifyTask.Create(ViewModel.LoadLocalDataAsync);
        }

        protected override void OnDisappearing()
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CommandFinished(false, this, this));

            base.OnDisappearing();
        }

        private async void Calendar_OnVisibleDateChanged(object sender, VisibleDatesChangedEventArgs e)
        {
            // Sends the old and new start dates so subscribers can reload for the new range before
            // the selection is cleared.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CalendarVisibleDatesChangedMessage(this, e.PreviousViewModel.StartDate, e.ViewModel.StartDate));
            // Clears the selection so dates picked in the previous range do not stay selected
            // after the visible range changes.
            calendar.SelectedDates.Clear();
        }

        public void OnResume()
        {
            // Runs the resume work only once per sleep; OnSleep resets IsActive so the next resume
            // refreshes again.
            if (ViewModel.IsActive == false)
            {
                ViewModel.IsActive = true;
                ViewModel.NavigateOnResume = false;
                ViewModel.OnResumeCommand.Execute();
                System.Diagnostics.Debug.WriteLine("The staff view starts.");
            }
            System.Diagnostics.Debug.WriteLine("StaffPage: OnResume ended.");

        }

        public void OnSleep()
        {
                ViewModel.IsActive = false;

            System.Diagnostics.Debug.WriteLine("StaffPage: OnSleep ended.");
        }

        private void ListView_OnChildAdded(object sender, ElementEventArgs e)
        {
            // Only ViewCell children get a tap handler; other elements added to the list are
            // ignored.
            if (!(e.Element is ViewCell cell))
                return;

            cell.Tapped += CellOnTapped;
        }

        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Each call builds a new grid, so every row gets its own title label and separator
                // rather than sharing one view tree.
                var grid = new Grid
                {
                    Padding = new Thickness(12, 6, 12, 3),
                    RowSpacing = 2
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The second row is a fixed 1-unit height, which renders the BoxView below as a
                // thin line under the title.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var titleLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontSize = (double)FindResource("FontSizeMedium"),
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding(Label.TextProperty, "Title");
                Grid.SetRow(titleLabel, 0);
                grid.Children.Add(titleLabel);

                var separator = new BoxView
                {
                    Margin = new Thickness(0),
                    Color = (Color)FindResource("ColorTextPrimaryLight")
                };
                Grid.SetRow(separator, 1);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application resources;
        /// the application indexer is used directly, so a key missing from both is not handled
        /// here.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
