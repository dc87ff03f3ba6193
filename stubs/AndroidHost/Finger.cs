// The finger: one input line at a time (tap, type, back, resume). A tap or typing reaches an
// element through its renderer when it has one (the project's ExtendedLabel/ExtendedEntry
// renderers: touch events, EditText text); otherwise as the stock renderer would (button click,
// toggle, tap gesture, list row tap, toolbar item, calendar appointment, dialog choice). A touch
// nobody takes goes on to the parent, as on a device.
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;

namespace ValsaVio.AndroidHost
{
    public sealed partial class Phone
    {
        /// <summary>
        /// Handles one line (tap X | type X TEXT | back | resume) and waits until the app is idle.
        /// Returns a note when the line could not be carried out, else null.
        /// </summary>
        public string Input(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            Toast.ClearShowing();
            string note;
            switch (command.ToLowerInvariant())
            {
                case "tap":
                    note = OnUi(() => Tap(rest));
                    break;
                case "type":
                    note = OnUi(() => TypeInto(rest));
                    break;
                case "back":
                    note = OnUi(Back);
                    break;
                case "resume":
                    OnUi(() => { _activity.PerformPause(); _activity.PerformStop(); });
                    WaitForIdle();
                    OnUi(() => { _activity.PerformRestart(); _activity.PerformResume(); });
                    note = null;
                    break;
                default:
                    return "unknown command: " + command + " (tap, type, back, resume, quit)";
            }
            WaitForIdle();
            return note;
        }

        /// <summary>
        /// The top layer's line (a dialog or popup covers what lies below) whose key is the text,
        /// ignoring case, else the first whose key contains it.
        /// </summary>
        private Line Find(string text, Func<Line, bool> filter = null)
        {
            var all = Collect();
            var top = all.Count == 0 ? 0 : all.Max(l => l.Layer);
            var lines = all.Where(l => l.Target != null && l.Layer == top && (filter == null || filter(l))).ToList();
            return lines.FirstOrDefault(l => l.Keys.Any(k => string.Equals(k, text, StringComparison.OrdinalIgnoreCase)))
                ?? lines.FirstOrDefault(l => l.Keys.Any(k => k.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private string Tap(string text)
        {
            var line = Find(text);
            switch (line?.Target)
            {
                case null:
                    return $"nothing to tap named '{text}'";
                case ValueTuple<AlertDialog, string> choice:
                    choice.Item1.Choose(choice.Item2);
                    return null;
                case ValueTuple<RadCalendar, Appointment> appointment:
                    appointment.Item1.OnAppointmentTapped(appointment.Item2);
                    return null;
                case FlyoutPage flyout:
                    flyout.IsPresented = true;
                    return null;
                case ToolbarItem item:
                    if (!item.IsEnabled)
                    {
                        return $"'{text}' is disabled";
                    }
                    ((IMenuItemController)item).Activate();
                    return null;
                case Element element:
                    return TapElement(element) ? null : $"'{text}' does not react to a tap";
                default:
                    return $"'{text}' does not react to a tap";
            }
        }

        private bool TapElement(Element target)
        {
            for (var element = target; element != null && !(element is Page); element = element.Parent)
            {
                if (element is Cell cell && cell.Parent is ListView list)
                {
                    TapRow(list, cell);
                    return true;
                }
                if (!(element is VisualElement visual))
                {
                    continue;
                }
                if (!visual.IsEnabled)
                {
                    return false;
                }
                var renderer = Platform.GetOrCreateRenderer(visual, _activity);
                if (renderer != null && Touch(renderer.View))
                {
                    return true;
                }
                switch (visual)
                {
                    // This raises only Clicked. The stock Android button renderer also raises
                    // Pressed on finger down and Released on finger up.
                    case Button button:
                        button.SendClicked();
                        return true;
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        return true;
                    case Xamarin.Forms.CheckBox box:
                        box.IsChecked = !box.IsChecked;
                        return true;
                    case Seldenor.CheckBox.Core.CheckBox box:
                        box.IsToggled = !box.IsToggled;
                        return true;
                }
                var taps = (visual as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList();
                if (taps?.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped((View)visual));
                    return true;
                }
            }
            return false;
        }

        private static long _lastTouch = -1000;

        /// <summary>A finger down and up in the middle of the view, no sooner than a person taps again (so not a double tap).</summary>
        private static bool Touch(Android.Views.View view)
        {
            System.Threading.Thread.Sleep((int)Math.Max(0, _lastTouch + 400 - SystemClock.UptimeMillis()));
            var time = _lastTouch = SystemClock.UptimeMillis();
            float x = view.Width / 2f, y = view.Height / 2f;
            var down = view.DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, x, y, MetaKeyStates.None));
            var up = view.DispatchTouchEvent(MotionEvent.Obtain(time, time + 60, MotionEventActions.Up, x, y, MetaKeyStates.None));
            return down || up;
        }

        private static void TapRow(ListView list, Cell cell)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                list.NotifyRowTapped(items.ToList().IndexOf(cell), cell);
                return;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var index = items.GetGroup(g).ToList().IndexOf(cell);
                if (index >= 0)
                {
                    list.NotifyRowTapped(g, index, cell);
                    return;
                }
            }
        }

        /// <summary>"type NAME TEXT": NAME is an x:Name or placeholder (the longest that fits); the rest is the new text.</summary>
        private string TypeInto(string rest)
        {
            Line best = null;
            string text = null;
            foreach (var line in Collect().Where(l => l.Target is InputView))
            {
                foreach (var key in line.Keys)
                {
                    var fits = rest.Equals(key, StringComparison.OrdinalIgnoreCase) || rest.StartsWith(key + " ", StringComparison.OrdinalIgnoreCase);
                    if (fits && (text == null || key.Length > rest.Length - text.Length))
                    {
                        best = line;
                        text = rest.Substring(Math.Min(rest.Length, key.Length + 1));
                    }
                }
            }
            if (best == null && TypeDate(rest))
            {
                return null;
            }
            if (best == null)
            {
                return $"no field named '{rest}'";
            }
            var input = (InputView)best.Target;
            if (!input.IsEnabled)
            {
                return "the field is disabled";
            }
            var edit = FindEditText(Platform.GetOrCreateRenderer(input, _activity)?.View);
            if (edit == null)
            {
                input.Text = text;
                return null;
            }
            edit.RequestFocus();
            edit.Text = text;
            return null;
        }

        private static EditText FindEditText(Android.Views.View view)
        {
            if (view is EditText edit)
            {
                return edit;
            }
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var found = FindEditText(group.GetChildAt(i));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>Back closes a dialog, then a popup, then an open flyout menu; else the activity's back.</summary>
        private string Back()
        {
            var dialog = Dialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
                return null;
            }
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return null;
            }
            var flyout = _activity.VisiblePages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null && flyout.FlyoutLayoutBehavior != FlyoutLayoutBehavior.Split && Device.Idiom != TargetIdiom.Tablet)
            {
                flyout.IsPresented = false;
                return null;
            }
            _activity.OnBackPressed();
            return null;
        }
    }
}
