using System;
using Android.Content;
using Android.Views;
using MvvmCross;

namespace ValsaVio.Droid.Helpers
{
    /// <summary>
    /// Raises Tap when a touch ends, and DoubleTap instead when it ends within the double-tap
    /// timeout of the previous tap; so a double tap raises Tap, then DoubleTap. The touch is never
    /// consumed, so the view still handles it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DoubleTapTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Android's default double-tap timeout.
        /// </summary>
        private const long DoubleTapTimeoutMilliseconds = 300;

        private long? _lastTapTime;

        public event EventHandler Tap;
        public event EventHandler DoubleTap;

        public DoubleTapTouchListener(Context context)
        {
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                var now = Environment.TickCount64;
                if (now - _lastTapTime <= DoubleTapTimeoutMilliseconds)
                {
                    _lastTapTime = null;
                    DoubleTap?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    _lastTapTime = now;
                    Tap?.Invoke(this, EventArgs.Empty);
                }
            }
            return false;
        }
    }
}
