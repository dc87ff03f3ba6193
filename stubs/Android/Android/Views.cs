// Stands in for Mono.Android's Android.Views (View, ViewGroup, touch input, gravity flags),
// Android.Views.InputMethods (soft keyboard) and Android.Util (display metrics).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613
    }

    public class MotionEvent : Java.Lang.Object
    {
        private float _x, _y;

        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        public float GetX() => _x;
        public float GetY() => _y;

        /// <summary>A touch at (x, y) in the view; the view is taken to sit at the screen origin.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y, RawX = x, RawY = y };
        }

        public void Recycle()
        {
        }
    }

    public class View : Java.Lang.Object
    {
        private static readonly IBinder Window = new Token();
        private static View _focused;
        private IOnTouchListener _touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool Clickable { get; set; }

        public bool Enabled { get; set; } = true;

        public Drawable Background { get; set; }

        public View Parent { get; internal set; }

        /// <summary>The view's frame in pixels; the host gives no real layout, so a row of the screen.</summary>
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; } = 600;
        public int Bottom { get; set; } = 96;
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public bool IsFocused { get; private set; }

        public IBinder WindowToken => Window;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler Click;

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        /// <summary>
        /// Android's order: the touch listener (or Touch handlers) first; if they do not consume
        /// the event, the view's own OnTouchEvent.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _touchListener != null && _touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Any Up on an enabled clickable view clicks, with no need for an earlier Down and no
            // check that the touch stays inside the view, both of which Android requires.
            if (Enabled && Clickable && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }
            return Clickable;
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>One view of the window has the focus: taking it clears it from the one that had it.</summary>
        public bool RequestFocus()
        {
            // The view takes focus and returns true whether or not it is focusable or enabled;
            // Android returns false and leaves focus alone for a view that cannot take it.
            if (!IsFocused)
            {
                var previous = _focused;
                _focused = this;
                previous?.ClearFocus();
                IsFocused = true;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (IsFocused)
            {
                IsFocused = false;
                if (_focused == this)
                {
                    _focused = null;
                }
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        private sealed class Token : IBinder
        {
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public void AddView(View child)
        {
            // A child that already has a parent is added without complaint and stays in the old
            // parent's list, where Android throws IllegalStateException.
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            _children.Remove(child);
            child.Parent = null;
        }

        public virtual void ChildDrawableStateChanged(View child)
        {
        }

        /// <summary>A group offers the touch to its children first (last added on top), then to itself.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Every child is offered the event wherever it lies, with no hit test against the
            // touch point and no OnInterceptTouchEvent step as in Android.
            for (var i = _children.Count - 1; i >= 0; i--)
            {
                if (_children[i].DispatchTouchEvent(e))
                {
                    return true;
                }
            }
            return base.DispatchTouchEvent(e);
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Whether the soft keyboard is up; the host never draws it.</summary>
        public bool IsAcceptingText { get; private set; }

        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsAcceptingText;
            IsAcceptingText = false;
            return wasShown;
        }

        public bool ShowSoftInput(View view, int flags)
        {
            IsAcceptingText = true;
            return true;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public int DensityDpi => (int)(Density * 160);
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
    }
}
