// Stands in for Mono.Android's Android.Widget (TextView, EditText, Toast), Android.Text (text
// change events) and Android.Graphics (Rect, Drawable).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Graphics
{
    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable()
        {
        }

        /// <summary>A drawable resource: the app's icons are 24dp squares.</summary>
        public Drawable(int resourceId, float density)
        {
            ResourceId = resourceId;
            IntrinsicWidth = IntrinsicHeight = (int)Math.Round(24 * density);
        }

        public int ResourceId { get; }
        public int IntrinsicWidth { get; }
        public int IntrinsicHeight { get; }
        public Rect Bounds { get; private set; } = new Rect(0, 0, 0, 0);

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        private string _text = string.Empty;
        private readonly Drawable[] _compound = new Drawable[4];

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>Setting the text raises TextChanged, as typing or code would on a device.</summary>
        public string Text
        {
            get => _text;
            set
            {
                var old = _text;
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            }
        }

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public ImeAction ImeOptions { get; set; }

        public event EventHandler<Text.TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The keyboard's action key (Next, Done...) pressed while this view has focus.</summary>
        public void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
        }

        /// <summary>Resource ids of drawables (0 = none) at start, top, end and bottom, at their intrinsic size.</summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var density = Context.Resources.DisplayMetrics.Density;
            var ids = new[] { start, top, end, bottom };
            for (var i = 0; i < 4; i++)
            {
                _compound[i] = ids[i] == 0 ? null : new Drawable(ids[i], density);
                _compound[i]?.SetBounds(0, 0, _compound[i].IntrinsicWidth, _compound[i].IntrinsicHeight);
            }
        }

        /// <summary>Left, top, right, bottom (start and end map to left and right: left-to-right text).</summary>
        public Drawable[] GetCompoundDrawables() => (Drawable[])_compound.Clone();

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        /// <summary>An edit text's default background is its underline.</summary>
        public EditText(Context context) : base(context)
        {
            Background = new Drawable();
        }

        /// <summary>A touch on an edit text gives it the focus (and the keyboard).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Enabled && e.Action == MotionEventActions.Up)
            {
                RequestFocus();
            }
            return Enabled;
        }
    }

    public class Toast : Java.Lang.Object
    {
        private static readonly List<Toast> Shown = new List<Toast>();

        /// <summary>Toasts on screen: shown since the host last cleared them (on a device they fade).</summary>
        public static IReadOnlyList<Toast> Showing
        {
            get { lock (Shown) { return Shown.ToArray(); } }
        }

        public static void ClearShowing()
        {
            lock (Shown)
            {
                Shown.Clear();
            }
        }

        public string Text { get; private set; }

        public ToastLength Duration { get; private set; }

        /// <summary>A coloured toast (what a snackbar with a background colour shows); null for the normal one.</summary>
        public System.Drawing.Color? BackgroundColor { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };

        public void Show()
        {
            lock (Shown)
            {
                Shown.Add(this);
            }
        }

        public void Cancel()
        {
            lock (Shown)
            {
                Shown.Remove(this);
            }
        }
    }
}

namespace Android.Views
{
    public class KeyEvent : Java.Lang.Object
    {
    }
}
