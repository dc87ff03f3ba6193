/*
 * A ProgressBar that moves its progress back and forth along a sine wave while IsRunning is true.
 * StartAnimation starts a timer of about 60 ticks per second that sets Progress on each tick.
 * StopAnimation clears _animated, so the next tick ends the timer, and hides the bar. IsRunning
 * changes, WakeUp and Sleep all go through these two methods, and _animationRun numbers each start
 * so that only the newest timer keeps going.
 */
using System;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class InfiniteProgressBar : ProgressBar
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
            nameof(IsRunning),
            typeof(bool),
            typeof(InfiniteProgressBar),
            true,
            BindingMode.TwoWay,
            propertyChanged: OnIsRunningChanged);

        /// <summary>
        /// True from a start until the next stop; it blocks a second concurrent start.
        /// </summary>
        private bool _animated;
        /// <summary>
        /// Counts starts; each timer captures the number it began with.
        /// </summary>
        private int _animationRun;

        public bool IsRunning
        {
            get => (bool) GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        #region ctor

        public InfiniteProgressBar()
        {
            // Requires Application.Current with a "ColorPrimary" resource holding a Color;
            // otherwise the lookup or the cast throws.
            BackgroundColor = (Color) Application.Current.Resources["ColorPrimary"];
            ProgressColor = Device.RuntimePlatform == Device.iOS
                ? Color.FromHex("#c9fe9e")
                : Color.FromHex("#7bcbc4");

            Progress = 0;
            // The bar stays hidden until StartAnimation shows it. IsRunning defaults to true, so
            // the next line starts the animation at once.
            IsVisible = false;
            StartAnimation();
        }

        #endregion

        /// <summary>
        /// Does nothing when IsRunning is false or an animation is already active.
        /// </summary>
        public void WakeUp()
        {
            StartAnimation();
        }

        public void Sleep()
        {
            StopAnimation();
        }
        
        #region Private Animation Parts

        private void StartAnimation()
        {
            if (!IsRunning)
            {
                return;
            }

            if (_animated)
            {
                return;
            }
            _animated = true;

            Progress = 0;
            IsVisible = true;
            // One period is 80 ticks of 16.6 ms, about 1.33 s. Starting at 45 gives sin(2π·45/80)
            // ≈ -0.383, so the first Progress is about 0.31.
            short counter = 45;
            // If a stop and a new start both happen within one tick, two timers would be live; the
            // captured number lets the older timer find that it is stale.
            var animationRun = ++_animationRun;
            Device.StartTimer(TimeSpan.FromMilliseconds(16.6), () =>
            {
                if (_animated && animationRun == _animationRun)
                {
                    // Wrapping at 80 keeps counter between 0 and 79, so the wave repeats and the
                    // short never overflows.
                    if (counter == 80)
                    {
                        counter = 0;
                    }

                    // Progress = sin(2π·counter/80)/2 + 0.5 stays within 0 to 1. Counter 0 gives
                    // 0.5, 20 gives 1.0 and 60 gives 0.0.
                    Progress = (Math.Sin(2 * Math.PI * (counter / (double) 80)) / 2.0) + 0.5;

                    counter++;
                    return true; // True = Repeat again, False = Stop the timer
                }

                // Returning false ends the timer, so StopAnimation takes effect on the next tick; a
                // timer left behind by a newer start ends too.
                return false;
            });
        }

        private void StopAnimation()
        {
            if (!_animated)
            {
                return;
            }

            _animated = false;
            // Progress is not reset here; StartAnimation sets it to 0 before the next first tick.
            IsVisible = false;
        }
        #endregion
        
        #region Static Methods

        /// <summary>
        /// A true value starts the animation and a false value stops it. Both methods return early
        /// when the bar is already in the requested state.
        /// </summary>
        private static void OnIsRunningChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var progressbar = bindable as InfiniteProgressBar;
            if (progressbar != null)
            {
                if ((bool) newvalue)
                {
                    progressbar.StartAnimation();
                }
                else
                {
                    progressbar.StopAnimation();
                }
            }
        }

        #endregion
    }
}
