/*
 * Exercises the converters and template selector behind the calendar screens on view models
 * prepared from a hand-built appointment model. TelerikAppointmentsConverter turns lists of
 * appointment or inventory view models into Telerik appointments, and TelerikModeConverter maps
 * the app's calendar mode to a Telerik view mode. The templated converters each pick one of their
 * configured values from the bound value. The last test builds a flyout with a navigation stack
 * and a popup to check the order in which FindShownPages returns pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Input;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Pages.Calendar;
using ValsaVio.UI.Pages.Calendar.Details;
using ValsaVio.UI.ValueConverters;
using Xamarin.Forms;
using Xunit;
using Model = ValsaVio.Core.Models.API.AppointmentsResponseModel.AppointmentModel;

namespace ValsaVio.Tests
{
    /// <summary>The rules the calendar screens rest on: what the converters make of the view models, and which pages count as shown.</summary>
    public class UiRulesTests
    {
        /// <summary>
        /// Runs once before the first test here, so Xamarin.Forms is initialised before any colour,
        /// template, page or App is created.
        /// </summary>
        static UiRulesTests() => Xamarin.Forms.Forms.Init(new Android.Content.Context(), null);

        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// Sets each text field the converters read (order number, project description, name,
        /// postcode, town and INR) with a time range of 07:30 to 12:00.
        /// </summary>
        private static Model Entry(AppointmentType type, bool recurring) => new Model
        {
            Typ = type, IsRecurrence = recurring, Datum = Day, ZeitVon = TimeSpan.FromHours(7.5), ZeitBis = TimeSpan.FromHours(12),
            AuftrNr = "4711", PrjDescr = "Roof", Bezeichnung = "Team A", PrjPLZ = "8010", PrjOrt = "Graz", INR = "I-9",
        };

        /// <summary>
        /// Prepare hands the model to the view model, and returning the view model lets a test
        /// build and prepare it in one expression.
        /// </summary>
        private static T Prepared<T>(T vm, Model model) where T : MvvmCross.ViewModels.IMvxViewModel<Model>
        {
            vm.Prepare(model);
            return vm;
        }

        /// <summary>
        /// Passes object as the target type, with no parameter and no culture.
        /// </summary>
        private static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void AppointmentsBecomeTimedEntriesWithTheirTypeColourAndARecurrenceMark()
        {
            var once = Prepared(new AppointmentViewModel(null, null), Entry(AppointmentType.Projekt, false));
            var weekly = Prepared(new AppointmentViewModel(null, null), Entry(AppointmentType.Gruppe, true));

            // An array of appointment view models yields a List of ExtendedAppointment in the same
            // order.
            var entries = (List<ExtendedAppointment<AppointmentViewModel>>)Convert(new TelerikAppointmentsConverter(), new[] { once, weekly });

            // A project entry is titled with its order number and description. A recurring group
            // gets the recurrence mark and its name, and the project line moves to Detail.
            Assert.Equal(new[] { "4711 - Roof", "↻ Team A" }, entries.Select(e => e.Title));
            Assert.Equal(new[] { "8010 Graz", "4711 - Roof" }, entries.Select(e => e.Detail));
            Assert.Same(once, entries[0].ViewModel);
            // Start and end add ZeitVon and ZeitBis to Datum: 7.5 hours gives 07:30, and 12 hours
            // gives 12:00.
            Assert.Equal(Day.AddHours(7.5), entries[0].StartDate);
            Assert.Equal(Day.AddHours(12), entries[0].EndDate);
            // The colour follows the type, with the same alpha of 176 on both.
            Assert.Equal(Color.FromRgba(148, 148, 148, 176), entries[0].Color);
            Assert.Equal(Color.FromRgba(64, 144, 255, 176), entries[1].Color);

            // No entry is all-day, so the calendars use their timed template.
            var selector = new AppointmentTemplateSelector { AllDay = new DataTemplate(), NotAllDay = new DataTemplate() };
            Assert.Same(selector.NotAllDay, selector.SelectTemplate(entries[0], null));
            Assert.Same(selector.AllDay, selector.SelectTemplate(new Appointment { IsAllDay = true }, null));
        }

        [Fact]
        public void InventoryBookingsShowTheirNameAndStatusColour()
        {
            var model = Entry(AppointmentType.Projekt, true);
            // A status colour on the model replaces the type colour that the Projekt entry got in
            // the test above.
            model.StatusText = "Reserved";
            model.StatusColor = "-16777216";
            var booking = Prepared(new InventoryItemViewModel(null, null), model);

            var entry = ((List<ExtendedAppointment<InventoryItemViewModel>>)Convert(new TelerikAppointmentsConverter(), new List<InventoryItemViewModel> { booking })).Single();

            // Inventory titles put INR before the name, after the recurrence mark.
            Assert.Equal("↻ I-9 Team A", entry.Title);
            Assert.Equal(Color.FromRgba(0, 0, 0, 255), entry.Color);
            Assert.Same(booking, entry.ViewModel);
        }

        [Fact]
        public void NoSourceShowsNothingAndAnyOtherSourceIsRejected()
        {
            var converter = new TelerikAppointmentsConverter();
            // A null source gives null, and a sequence of other objects throws ArgumentException.
            Assert.Null(Convert(converter, null));
            Assert.Throws<ArgumentException>(() => Convert(converter, new[] { "Standup" }));
            // Conversion runs one way only.
            Assert.Throws<NotSupportedException>(() => converter.ConvertBack(new List<Appointment>(), typeof(object), null, null));
        }

        [Fact]
        public void CalendarModesMapToTheTelerikViewsAndAnUnsetModeIsMultiDay()
        {
            var converter = new TelerikModeConverter();
            Assert.Equal(CalendarViewMode.Day, Convert(converter, SupportedCalendarMode.Day));
            Assert.Equal(CalendarViewMode.MultiDay, Convert(converter, SupportedCalendarMode.MultiDay));
            // A null mode falls back to MultiDay. An undefined enum value, or a value of another
            // type, throws InvalidOperationException.
            Assert.Equal(CalendarViewMode.MultiDay, Convert(converter, null));
            Assert.Throws<InvalidOperationException>(() => Convert(converter, (SupportedCalendarMode)7));
            Assert.Throws<InvalidOperationException>(() => Convert(converter, CalendarViewMode.Day));
            Assert.Throws<NotSupportedException>(() => converter.ConvertBack(CalendarViewMode.Day, typeof(object), null, null));
        }

        [Fact]
        public void TemplatedConvertersPickTheirValueByTheBoundValue()
        {
            var icons = new DetailsTemplatedConverter<string> { Staff = "s", Inventory = "i", ExternalService = "x", Event = "e" };
            // Absence has no matching property on the converter and yields null, as does a string
            // that is not a DetailType.
            Assert.Equal(new[] { "s", "i", "x", "e", null }, new[] { DetailType.Staff, DetailType.Inventory, DetailType.ExternalService, DetailType.Event, DetailType.Absence }.Select(t => Convert(icons, t)));
            Assert.Null(Convert(icons, "Staff"));

            var form = new EnumerableTemplatedConverter<string> { Empty = "empty", NotEmpty = "items" };
            Assert.Equal("empty", Convert(form, new List<string>()));
            // A null value counts as empty.
            Assert.Equal("empty", Convert(form, null));
            // OneThenFail throws on its second item, so the converter has to stop after finding
            // one.
            Assert.Equal("items", Convert(form, OneThenFail())); // reads one item only

            var text = new StringTemplatedConverter<bool> { EmptyString = false, NotEmptyString = true };
            // Only a non-empty string gives NotEmptyString, and a single space counts. An empty
            // string, null or a non-string gives EmptyString.
            Assert.Equal(new object[] { false, false, true, false }, new object[] { "", null, " ", 42 }.Select(v => Convert(text, v)));

            // The Not converter is read from App's resources, and null is treated like false.
            var not = (IValueConverter)new ValsaVio.UI.App().Resources["Not"];
            Assert.Equal(new object[] { false, true, true }, new object[] { true, false, null }.Select(v => Convert(not, v)));
        }

        private static IEnumerable<object> OneThenFail()
        {
            yield return "first";
            throw new InvalidOperationException("read past the first item");
        }

        [Fact]
        public async Task ShownPagesAreTheFlyoutAndEveryDetailStackPageThenThePopups()
        {
            var app = new ValsaVio.UI.App();
            // With no MainPage set, no page is shown.
            Assert.Empty(app.FindShownPages<Page>());

            var menu = new ContentPage { Title = "Menu" };
            var root = new ContentPage();
            var detail = new ContentPage();
            var navigation = new NavigationPage(root);
            await navigation.PushAsync(detail);
            var flyout = new FlyoutPage { Flyout = menu, Detail = navigation };
            app.MainPage = flyout;
            var popup = new PopupPage();
            await PopupNavigation.Instance.PushAsync(popup);
            try
            {
                // The order is the flyout's menu, then the detail stack from the root up, then the
                // popups. Filtering by type skips the flyout and navigation containers.
                Assert.Equal(new Page[] { menu, root, detail, popup }, app.FindShownPages<ContentPage>());
                // When every Page is asked for, each container comes before its children.
                Assert.Equal(new Page[] { flyout, menu, navigation, root, detail, popup }, app.FindShownPages<Page>());
                Assert.Equal(new[] { popup }, app.FindShownPages<PopupPage>());
            }
            finally
            {
                // PopupNavigation.Instance is shared, so the popup is removed even when an assert
                // fails, leaving the stack empty for later tests.
                await PopupNavigation.Instance.PopAsync();
            }
            Assert.Empty(app.FindShownPages<PopupPage>());
        }
    }
}
