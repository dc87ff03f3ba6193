// What the phone's screen shows, as text: the visible pages (title, toolbar, then their labels,
// fields, buttons, switches, check boxes, list rows and calendar appointments), the popups over
// them, open dialogs (action sheets, loading) and toasts. Each line remembers what a tap on it
// reaches (Finger.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ValsaVio.AndroidHost
{
    public sealed partial class Phone
    {
        private sealed class Line
        {
            public string Text;      // null: not printed (an element inside a list row)
            public int Indent;
            public int Layer;        // 0 pages, 1.. popups, 1000 dialogs: taps reach the top layer only
            public object Target;
            public string[] Keys = Array.Empty<string>();
        }

        private readonly ConditionalWeakTable<Element, string> _names = new ConditionalWeakTable<Element, string>();

        /// <summary>The screen as text, one element per line.</summary>
        public string Screen() => OnUi(() =>
        {
            var text = new StringBuilder();
            foreach (var line in Collect().Where(l => l.Text != null))
            {
                text.Append(' ', line.Indent * 2).AppendLine(line.Text);
            }
            return text.ToString();
        });

        private List<Line> Collect()
        {
            var lines = new List<Line>();
            if (_activity.IsFinishing)
            {
                lines.Add(new Line { Text = "(the app has closed)" });
                return lines;
            }
            var visible = _activity.VisiblePages;
            foreach (var page in visible.Where(p => !(p is FlyoutPage || p is NavigationPage || p is IPageContainer<Page>)))
            {
                AddPage(page, 0, lines, visible);
            }
            var popups = PopupNavigation.Instance.PopupStack;
            for (var i = 0; i < popups.Count; i++)
            {
                AddPage(popups[i], i + 1, lines, visible);
            }
            foreach (var dialog in Dialog.Showing.OfType<AlertDialog>())
            {
                if (dialog is ProgressDialog)
                {
                    lines.Add(new Line { Text = "loading: " + (dialog.Message ?? "..."), Layer = 1000 });
                    continue;
                }
                lines.Add(new Line { Text = "dialog: " + dialog.Title, Layer = 1000 });
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    lines.Add(new Line { Text = dialog.Message, Indent = 1, Layer = 1000 });
                }
                foreach (var choice in dialog.Choices)
                {
                    lines.Add(new Line { Text = "( " + choice + " )", Indent = 1, Layer = 1000, Target = (dialog, choice), Keys = new[] { choice } });
                }
            }
            foreach (var toast in Android.Widget.Toast.Showing)
            {
                lines.Add(new Line { Text = (toast.BackgroundColor.HasValue ? $"toast ({toast.BackgroundColor.Value.Name}): " : "toast: ") + toast.Text });
            }
            return lines;
        }

        private void AddPage(Page page, int layer, List<Line> lines, IReadOnlyList<Page> visible)
        {
            var navigation = page.Parent as NavigationPage;
            var back = navigation != null && navigation.Navigation.NavigationStack.Count > 1 ? "< " : "";
            var flyout = Ancestors(page).OfType<FlyoutPage>().FirstOrDefault();
            var menu = flyout != null && !visible.Contains(flyout.Flyout) ? "≡ " : "";
            var title = string.IsNullOrEmpty(page.Title) ? (layer > 0 ? "popup" : page.GetType().Name) : page.Title;
            var header = new Line { Text = $"=== {back}{menu}{title} ===", Layer = layer };
            if (menu.Length > 0)
            {
                header.Target = flyout;
                header.Keys = new[] { "≡", "menu" };
            }
            lines.Add(header);
            ScanNames(page);
            var toolbar = new[] { page }.Concat(Ancestors(page).OfType<Page>()).SelectMany(p => p.ToolbarItems).ToList();
            foreach (var item in toolbar)
            {
                var text = item.Text ?? Glyphs((item.IconImageSource as FontImageSource)?.Glyph) ?? (item.IconImageSource as FileImageSource)?.File;
                lines.Add(new Line { Text = $"[{text}]{(item.IsEnabled ? "" : " (disabled)")} (toolbar)", Layer = layer, Target = item, Keys = Keys(text, NameOf(item)) });
            }
            foreach (var child in ((IElementController)page).LogicalChildren)
            {
                AddElement(child, layer, 0, lines);
            }
        }

        private void AddElement(Element element, int layer, int indent, List<Line> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible || element is Page)
            {
                return;
            }
            if (element.GetType().Assembly != typeof(Element).Assembly)
            {
                ScanNames(element);
            }
            var name = NameOf(element);
            var off = element is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            void Add(string text, params string[] keys) =>
                lines.Add(new Line { Text = text, Indent = indent, Layer = layer, Target = element, Keys = Keys(keys.Append(name).ToArray()) });

            switch (element)
            {
                case Label label:
                    var text = Glyphs(TextOf(label));
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        Add(text + off, text);
                    }
                    return;
                case Button button:
                    Add($"[{button.Text}]{off}", button.Text);
                    return;
                case InputView input:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var value = (input as Entry)?.Text ?? (input as Editor)?.Text ?? (input as SearchBar)?.Text;
                    var shown = string.IsNullOrEmpty(value) ? $"({placeholder})" : (input as Entry)?.IsPassword == true ? new string('•', value.Length) : value;
                    Add($"{name ?? placeholder}: {shown}{off}", placeholder);
                    return;
                case Switch toggle:
                    Add($"{name ?? "switch"}: [{(toggle.IsToggled ? "x" : " ")}]{off}", name == null ? "switch" : null);
                    return;
                case Xamarin.Forms.CheckBox box:
                    Add($"{name ?? "checkbox"}: [{(box.IsChecked ? "x" : " ")}]{off}", name == null ? "checkbox" : null);
                    return;
                case Seldenor.CheckBox.Core.CheckBox box:
                    Add($"{name ?? "checkbox"}: [{(box.IsToggled ? "x" : " ")}]{off}", name == null ? "checkbox" : null);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Add("(busy)");
                    }
                    return;
                case ListView list:
                    AddList(list, layer, indent, lines);
                    return;
                case RadCalendar calendar:
                    AddCalendar(calendar, layer, indent, lines);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                AddElement(child, layer, indent, lines);
            }
        }

        /// <summary>One line per row (its texts joined); the row's own elements stay tappable.</summary>
        private void AddList(ListView list, int layer, int indent, List<Line> lines)
        {
            if (((IListViewController)list).HeaderElement is View header)
            {
                AddElement(header, layer, indent, lines);
            }
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                foreach (var cell in items)
                {
                    AddRow(cell, "- ", layer, indent, lines);
                }
                return;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                AddRow(group.HeaderContent, "# ", layer, indent, lines);
                foreach (var cell in group)
                {
                    AddRow(cell, "- ", layer, indent + 1, lines);
                }
            }
        }

        private void AddRow(Cell cell, string bullet, int layer, int indent, List<Line> lines)
        {
            var start = lines.Count;
            var texts = new List<string>();
            if (cell is TextCell textCell)
            {
                texts.Add(textCell.Text);
                texts.Add(textCell.Detail);
            }
            else if (cell is ViewCell viewCell && viewCell.View != null)
            {
                AddElement(viewCell.View, layer, indent + 1, lines);
                foreach (var inner in lines.Skip(start))
                {
                    texts.Add(inner.Text);
                    inner.Text = null;
                }
            }
            // Inside a list row, texts made only of icon-font glyphs are left out of the row line,
            // and the row's own lines are never printed, so an icon-only label in a row shows no
            // text here at all, while an Android screen draws the icon.
            var row = string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t) && !Regex.IsMatch(t, @"^(\\u[0-9a-f]{4})+$")));
            lines.Insert(start, new Line { Text = bullet + row, Indent = indent, Layer = layer, Target = cell, Keys = Keys(row) });
        }

        private static void AddCalendar(RadCalendar calendar, int layer, int indent, List<Line> lines)
        {
            var day = calendar.DisplayDate.Date;
            var interval = calendar.ViewMode == CalendarViewMode.Day ? calendar.DayViewSettings.TimelineInterval : calendar.MultiDayViewSettings.TimelineInterval;
            lines.Add(new Line { Text = $"calendar ({calendar.ViewMode}, {day:d}) interval {interval:h\\:mm}", Indent = indent, Layer = layer, Target = calendar });
            // Outside Day mode no date filter applies, so every appointment in the source is
            // listed, including those outside the dates that RadCalendar's multi-day or month view
            // would show.
            var appointments = (calendar.AppointmentsSource ?? Enumerable.Empty<Appointment>())
                .Where(a => calendar.ViewMode != CalendarViewMode.Day || (a.StartDate < day.AddDays(1) && a.EndDate >= day))
                .OrderBy(a => a.StartDate);
            foreach (var appointment in appointments)
            {
                var when = appointment.IsAllDay ? $"{appointment.StartDate:d}" : $"{appointment.StartDate:g}-{appointment.EndDate:t}";
                var color = appointment.Color.IsDefault ? "" : $" ({appointment.Color.ToHex()})";
                lines.Add(new Line { Text = $"* {when} {appointment.Title}{color}", Indent = indent + 1, Layer = layer, Target = (calendar, appointment), Keys = Keys(appointment.Title) });
            }
        }

        /// <summary>An HTML label as rendered (tags dropped); an icon span (font glyphs only) with its colour.</summary>
        private static string TextOf(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => Icon(s.Text, s.TextColor)))
            : label.TextType == TextType.Html && label.Text != null ? Regex.Replace(label.Text, "<[^>]*>", "") : label.Text;

        private static string Icon(string text, Color color) =>
            color.IsDefault || string.IsNullOrWhiteSpace(text) || !text.Trim().All(c => c >= '\uE000' && c <= '\uF8FF') ? text
            : text.Replace(text.Trim(), $"{text.Trim()}({color.ToHex()})");

        private static IEnumerable<Element> Ancestors(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }

        private static string[] Keys(params string[] keys) => keys.Where(k => !string.IsNullOrWhiteSpace(k)).Select(k => k.Trim()).ToArray();

        /// <summary>Icon-font glyphs (private use area) as \uXXXX: readable, and tappable by that text.</summary>
        private static string Glyphs(string text) =>
            text == null ? null : Regex.Replace(text, "[\uE000-\uF8FF]", m => $"\\u{(int)m.Value[0]:x4}");

        private string NameOf(Element element) =>
            _names.TryGetValue(element, out var name) ? name : string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;

        /// <summary>x:Name: the fields XAML gives the page or view for its named elements.</summary>
        private void ScanNames(object owner)
        {
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && char.IsLetter(field.Name[0])
                        && field.GetValue(owner) is Element named && named != owner)
                    {
                        _names.TryAdd(named, field.Name);
                    }
                }
            }
        }
    }
}
