/*
 * Builds the absences page in code: registers converters and templates as resources, adds refresh
 * and go-to-today toolbar items, then layers a day-view calendar, a white cover, an empty-state
 * message, the absence list and a busy bar, all bound to view-model properties.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.UI.Views;
using ValsaVio.UI.ValueConverters;
using ValsaVio.UI.Pages.Calendar.Details;
using Telerik.XamarinForms.Input;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using MvvmCross;
using MvvmCross.ViewModels;
using System.Threading;
using ValsaVio.Core.Models;

namespace ValsaVio.UI.Pages.Calendar
{
    public partial class AbsencesPage : MvxContentPage<AbsencesViewModel>, IAppLifecycleObserver
    {
        RadCalendar calendar;
        BoxView boxView;
        StackLayout formNoData;
        ListView listView;

        private void InitializeComponent()
        {
            var absenceGroupDataTemplate = new DataTemplate(LoadAbsenceGroupDataTemplate);
            var absenceDataTemplate = new DataTemplate(LoadAbsenceDataTemplate);
            var formToVisibility = new EnumerableTemplatedConverter<bool> { Empty = true, NotEmpty = false };
            var absenceDataTemplateSelector = new AbsenceDataTemplateSelector
            {
                Absence = absenceDataTemplate,
                Header = absenceGroupDataTemplate
            };

            var resources = new ResourceDictionary
            {
                { "FontSizeLarge", 18d },
                { "FontSizeMedium", 14d },
                { "FontSizeSmall", 12d },
                { "ColorToForms", new ColorToFormsConverter() },
                { "StringToVisibility", new StringTemplatedConverter<bool> { EmptyString = false, NotEmptyString = true } },
                { "FormToVisibility", formToVisibility },
                { "DetailTypeToIcon", new DetailsTemplatedConverter<string> { Staff = "\uF183", Inventory = "\uF3FD", ExternalService = "", Event = "" } },
                { "BooleanToFontAttributes", new BooleanTemplatedConverter<FontAttributes> { True = FontAttributes.Italic, False = FontAttributes.None } },
                { "BooleanToFontAttributesBold", new BooleanTemplatedConverter<FontAttributes> { True = FontAttributes.Bold | FontAttributes.Italic, False = FontAttributes.Bold } },
                { "AbsenceGroupDataTemplate", absenceGroupDataTemplate },
                { "AbsenceDataTemplate", absenceDataTemplate },
                { "AbsenceDataTemplateSelector", absenceDataTemplateSelector }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            SetBinding(TitleProperty, new Binding("Resources[AbsencesPageTitle]"));
            Resources = resources;

            ToolbarItem menuItemRefresh = new ExtendedToolbarItem
            {
                IconImageSource = Application.Current.Resources["ToolbarIconRefresh"] as ImageSource,
                Priority = 1
            };
            menuItemRefresh.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsBusy", BindingMode.Default, Application.Current.Resources["Not"] as IValueConverter));
            menuItemRefresh.SetBinding(MenuItem.TextProperty,"Resources[AbsencePageToolbarRefresh]");
            menuItemRefresh.SetBinding(MenuItem.CommandProperty, "RefreshCommand");
            ToolbarItems.Add(menuItemRefresh);

            ToolbarItem menuItemGotoToday = new ExtendedToolbarItem
            {
                IconImageSource = Application.Current.Resources["ToolbarIconToday"] as ImageSource,
                Priority = 1
            };
            menuItemGotoToday.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsBusy", BindingMode.Default, Application.Current.Resources["Not"] as IValueConverter));
            menuItemGotoToday.SetBinding(MenuItem.TextProperty, "Resources[AbsencePageToolbarGoToday]");
            menuItemGotoToday.Clicked += Handle_TodayClicked;
           
            ToolbarItems.Add(menuItemGotoToday);

            var layout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            calendar = new RadCalendar();
            AbsoluteLayout.SetLayoutFlags(calendar, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(calendar, new Rectangle(0, 0, 1, 1));
            calendar.SetValue(RadCalendar.ViewModeProperty, CalendarViewMode.Day);
            calendar.SetValue(RadCalendar.SchedulingUiEnabledProperty, false);
            calendar.SetBinding(RadCalendar.DisplayDateProperty, new Binding("CalendarDate", BindingMode.TwoWay));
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
            formNoData.SetBinding(VisualElement.IsVisibleProperty, new Binding("Absences", converter: formToVisibility));
            var noDataIcon = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                TextColor = GetStaticResource<Color>("ColorTextPrimaryLight"),
                FontFamily = GetStaticResource<string>("fontAwesome5"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = "\uF5B0"
            };
            formNoData.Children.Add(noDataIcon);
            var noDataText = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = GetStaticResource<Color>("ColorTextPrimaryLight"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            noDataText.SetBinding(Label.TextProperty, "Resources[AbsencePageErrorNoData]");
            formNoData.Children.Add(noDataText);
            layout.Children.Add(formNoData);

            listView = new ListView
            {
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = absenceDataTemplateSelector
            };
            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, 100, 1, 1));
            listView.SetBinding(ListView.ItemsSourceProperty, "Absences");
            listView.ItemSelected += Handle_ItemSelected;
            listView.SetBinding(ListView.IsRefreshingProperty, "IsBusy");
            listView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            layout.Children.Add(listView);

            var progressBar = new IndeterminateProgressBar
            {
                BackgroundColor = GetStaticResource<Color>("ColorPrimary")
            };
            AbsoluteLayout.SetLayoutFlags(progressBar, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(progressBar, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));
            progressBar.SetBinding(IndeterminateProgressBar.IsRunningProperty, "IsBusy");
            progressBar.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Color progressColor = default(Color);
            if (Device.RuntimePlatform == Device.Android)
            {
                progressColor = Color.FromRgb(123, 203, 196);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                progressColor = GetStaticResource<Color>("ColorBackgroundLight");
            }
            progressBar.SetValue(IndeterminateProgressBar.ColorProperty, progressColor);
            layout.Children.Add(progressBar);

            Content = layout;
        }

        static T GetStaticResource<T>(string key)
        {
            var value = Application.Current.Resources[key];
            // A platform-specific resource converts implicitly to the value for the running
            // platform; casting it straight to T would throw.
            if (value is OnPlatform<T> onPlatform)
            {
                return onPlatform;
            }
            return (T)value;
        }
    }
}
