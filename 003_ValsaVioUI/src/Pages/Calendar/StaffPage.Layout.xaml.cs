/*
 * Builds the staff calendar page in code: converter and row-template resources, refresh and today
 * toolbar items, and an absolute layout holding a search bar, a day-mode calendar, a no-data
 * panel, the staff list and a busy bar. A selector picks the header or staff template per row, and
 * each template calls a loader object that builds the cell only when the list needs one. Most
 * content and visibility bind to view-model properties such as IsBusy, StaffData and FilterText.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Effects;
using ValsaVio.UI.Pages.Calendar.Details;
using ValsaVio.UI.ValueConverters;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    /*Chapter 11 - Views>11.2 The MvxContentPage #Mvvmcross
     * 
     *This class is now a Page.
     * The type of page being presented is determined by a custom attribute: MvxMasterDetailPagePresentation. 
     * This attribute will determine where the Page will be put in the MasterDetailPage. 
     * The position can either be Master, Detail or Root.
     */
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [PreventMasterDetailPageGesture(true)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class StaffPage : MvxContentPage<StaffViewModel>, IAppLifecycleObserver
    {
        SearchBar searchBar;
        RadCalendar calendar;
        BoxView boxView;
        StackLayout formNoData;
        ListView listView;

        /// <summary>
        /// Children are added in drawing order, so later ones paint over earlier ones: the no-data
        /// panel and list over the calendar, and the progress bar over everything.
        /// </summary>
        private void InitializeComponent()
        {
            object AppResource(string key) => Application.Current.Resources[key];

            var resources = new ResourceDictionary();
            resources.Add("FontSizeLarge", 18d);
            resources.Add("FontSizeMedium", 14d);
            resources.Add("FontSizeSmall", 12d);
            resources.Add("ColorToForms", new ColorToFormsConverter());
            resources.Add("StringToVisibility", new StringTemplatedConverter<bool>
            {
                EmptyString = false,
                NotEmptyString = true
            });
            resources.Add("FormToVisibility", new EnumerableTemplatedConverter<bool>
            {
                Empty = true,
                NotEmpty = false
            });
            resources.Add("DetailTypeToIcon", new DetailsTemplatedConverter<string>
            {
                Staff = "\uF183",
                Inventory = "\uF3FD",
                ExternalService = "",
                Event = ""
            });
            resources.Add("BooleanToFontAttributes", new BooleanTemplatedConverter<FontAttributes>
            {
                True = FontAttributes.Italic,
                False = FontAttributes.None
            });
            resources.Add("BooleanToFontAttributesBold", new BooleanTemplatedConverter<FontAttributes>
            {
                True = FontAttributes.Bold | FontAttributes.Italic,
                False = FontAttributes.Bold
            });
            resources.Add("BooleanToLockedSymbol", new BooleanTemplatedConverter<string>
            {
                True = " \uF111",
                False = ""
            });

            var staffGroupTemplateLoader = new StaffGroupTemplateLoader { root = this };
            var staffGroupDataTemplate = new DataTemplate(staffGroupTemplateLoader.LoadDataTemplate);
            staffGroupTemplateLoader.parentValues = new object[] { staffGroupDataTemplate, resources, this };
            resources.Add("StaffGroupDataTemplate", staffGroupDataTemplate);

            var staffTemplateLoader = new StaffTemplateLoader { root = this };
            var staffDataTemplate = new DataTemplate(staffTemplateLoader.LoadDataTemplate);
            staffTemplateLoader.parentValues = new object[] { staffDataTemplate, resources, this };
            resources.Add("StaffDataTemplate", staffDataTemplate);

            var staffDataTemplateSelector = new StaffDataTemplateSelector
            {
                Staff = staffDataTemplate,
                Header = staffGroupDataTemplate
            };
            resources.Add("StaffDataTemplateSelector", staffDataTemplateSelector);

            Resources = resources;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            this.SetBinding(TitleProperty, "Resources[StaffPageTitle]");

            var refreshItem = new ExtendedToolbarItem
            {
                IconImageSource = (ImageSource)AppResource("ToolbarIconRefresh"),
                Priority = 1
            };
            refreshItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)AppResource("Not")));
            refreshItem.SetBinding(MenuItem.TextProperty, "Resources[StaffPageToolbarRefresh]");
            refreshItem.SetBinding(MenuItem.CommandProperty, "RefreshCommand");
            ToolbarItems.Add(refreshItem);

            var todayItem = new ExtendedToolbarItem
            {
                IconImageSource = (ImageSource)AppResource("ToolbarIconToday"),
                Priority = 1
            };
            todayItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)AppResource("Not")));
            todayItem.SetBinding(MenuItem.TextProperty, "Resources[StaffPageToolbarGoToday]");
            todayItem.Clicked += Handle_TodayClicked;
            ToolbarItems.Add(todayItem);

            var layout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            searchBar = new SearchBar
            {
                BackgroundColor = (Color)AppResource("ColorMenuCalendar")
            };
            searchBar.SetBinding(SearchBar.TextProperty, "FilterText");
            searchBar.SetBinding(SearchBar.PlaceholderProperty, "Resources[StaffPageSearch]");
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "PerformStaffFilterCommand");
            layout.Children.Add(searchBar);

            calendar = new RadCalendar();
            AbsoluteLayout.SetLayoutFlags(calendar, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(calendar, new Rectangle(0, 0, 1, 1));
            calendar.SetValue(RadCalendar.ViewModeProperty, CalendarViewMode.Day);
            calendar.SetValue(RadCalendar.SchedulingUiEnabledProperty, false);
            calendar.SetBinding(RadCalendar.DisplayDateProperty, "CalendarDate", BindingMode.TwoWay);
            var dayViewSettings = new DayViewSettings();
            dayViewSettings.SetValue(DayViewSettings.DayStartTimeProperty, TimeSpan.Zero);
            dayViewSettings.SetValue(DayViewSettings.DayEndTimeProperty, TimeSpan.FromMinutes(1));
            dayViewSettings.SetValue(DayViewSettings.TimelineIntervalProperty, TimeSpan.FromMinutes(1));
            calendar.SetValue(RadCalendar.DayViewSettingsProperty, dayViewSettings);
            layout.Children.Add(calendar);

            boxView = new BoxView { Color = Color.White };
            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, 100, 1, 1));
            layout.Children.Add(boxView);

            formNoData = new StackLayout();
            formNoData.SetBinding(VisualElement.IsVisibleProperty, new Binding("StaffData", converter: (IValueConverter)resources["FormToVisibility"]));

            var noDataIcon = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                TextColor = (Color)AppResource("ColorTextPrimaryLight"),
                FontFamily = (OnPlatform<string>)AppResource("fontAwesome5"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = "\uF183"
            };
            formNoData.Children.Add(noDataIcon);

            var noDataText = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = (Color)AppResource("ColorTextPrimaryLight"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            noDataText.SetBinding(Label.TextProperty, "Resources[StaffPageErrorNoData]");
            formNoData.Children.Add(noDataText);
            layout.Children.Add(formNoData);

            listView = new ListView
            {
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = staffDataTemplateSelector
            };
            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, 100, 1, 1));
            listView.SetBinding(ListView.ItemsSourceProperty, "StaffData");
            listView.ItemSelected += Handle_ItemSelected;
            listView.SetBinding(ListView.IsRefreshingProperty, "IsBusy");
            listView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            listView.Effects.Add(new KeyboardAutohideEffect());
            layout.Children.Add(listView);

            var progressBar = new IndeterminateProgressBar
            {
                BackgroundColor = (Color)AppResource("ColorPrimary")
            };
            AbsoluteLayout.SetLayoutFlags(progressBar, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(progressBar, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));
            progressBar.SetBinding(IndeterminateProgressBar.IsRunningProperty, "IsBusy");
            progressBar.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            var progressColor = new OnPlatform<Color>
            {
                Android = Color.FromRgb(123, 203, 196),
                iOS = (Color)AppResource("ColorBackgroundLight")
            };
            progressBar.SetValue(IndeterminateProgressBar.ColorProperty, (Color)progressColor);
            layout.Children.Add(progressBar);

            Content = layout;
        }

        /// <summary>
        /// The group header row: the title cell of CreateItemTemplate.
        /// </summary>
        private sealed class StaffGroupTemplateLoader
        {
            internal object[] parentValues;
            internal StaffPage root;

            /// <summary>
            /// Every call creates new content from CreateItemTemplate, so no two header rows share
            /// view instances.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateItemTemplate().CreateContent();
        }

        /// <summary>
        /// The staff row is the absence row (time, name, status, note and type icon) with a lock
        /// icon after the name, so the name label gets the name and the lock as two spans.
        /// </summary>
        private sealed class StaffTemplateLoader
        {
            /// <summary>
            /// Set after construction because it holds the DataTemplate that wraps this loader,
            /// along with the page resources and the page; it is handed on unchanged to the absence
            /// loader.
            /// </summary>
            internal object[] parentValues;
            internal StaffPage root;

            internal object LoadDataTemplate()
            {
                var cell = (ViewCell)new AbsencesPage.AbsenceTemplateLoader { parentValues = parentValues }.LoadDataTemplate();
                // Index 1 relies on the absence row's grid adding the name label second; any other
                // child order makes this cast throw.
                var nameLabel = (Label)((Grid)cell.View).Children[1];
                // Removed so the old text binding does not compete with the FormattedText set
                // below.
                nameLabel.RemoveBinding(Label.TextProperty);

                var name = new Span { FontSize = (double)root.FindResource("FontSizeMedium") };
                name.SetBinding(Span.TextProperty, "Name");
                name.SetBinding(Span.FontAttributesProperty, new Binding("Fix", converter: (IValueConverter)root.FindResource("BooleanToFontAttributes")));

                // lock-icon
                var locked = new Span
                {
                    TextColor = (Color)root.FindResource("ColorAppointmentLocked"),
                    FontFamily = (OnPlatform<string>)root.FindResource("fontAwesome5"),
                    FontSize = (double)root.FindResource("FontSizeSmall")
                };
                // When IsLocked is true this shows a space and the lock glyph; when false the span
                // is empty, so only the name shows.
                locked.SetBinding(Span.TextProperty, new Binding("IsLocked", converter: (IValueConverter)root.FindResource("BooleanToLockedSymbol")));

                nameLabel.FormattedText = new FormattedString { Spans = { name, locked } };
                return cell;
            }
        }
    }
}
