/*
 * Lays out a bottom-anchored popup on an absolute layout: a cancellable area fills the top of the
 * screen, the main view takes the lower share returned by GetLayoutProportionalHeight, and a
 * toolbar sits just above the main view. OnSizeAllocated runs the layout before the base sizing.
 * ShouldLayout skips the layout when the size is unusable or unchanged, and LastWidth and
 * LastHeight hold the last laid-out size between calls.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.Device;
using ValsaVio.UI.Helpers;
using Xamarin.Forms;

namespace ValsaVio.UI
{
    public abstract class MvxBottomPopupPageBase<TViewModel> : MvxPopupPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        #region CC-SPECIFIC-CODE

        protected readonly double _toolbarHeight;

        protected abstract IDeviceInfoAdapter DeviceInfoAdapter { get; }
        protected abstract View ViewCancellable { get; }
        protected abstract View MainView { get; }
        protected abstract View ToolbarView { get; }
        protected double LastWidth { get; private set; }
        protected double LastHeight { get; private set; }
        protected abstract double GetLayoutProportionalHeight(double height);

        protected MvxBottomPopupPageBase() : base()
        {
            // The resource must exist and hold a double; a missing key or another type throws when
            // the page is built.
            _toolbarHeight = (double)Application.Current.Resources["SizeButtonIcon"];
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            LayoutChildren(width, height, false);
            base.OnSizeAllocated(width, height);
        }

        protected virtual bool LayoutChildren(double width, double height, bool forceLayout)
        {
            // forceLayout bypasses both checks, so a forced call lays out even with a zero or
            // unchanged size.
            if (!ShouldLayout(width, height) && !forceLayout)
            {
                return false;
            }

            LastWidth = width;
            LastHeight = height;

            var layoutProportionalHeight = GetLayoutProportionalHeight(height);
            var statusBarHeightInPoints = DeviceInfoAdapter.StatusBarHeightInPoints;
            var softButtonsBarHeightInPoints = DeviceInfoAdapter.SoftButtonsBarHeightInPoints;
            var softButtonsBarWidthInPoints = DeviceInfoAdapter.SoftButtonsBarWidthInPoints;

            // The status bar height counts only on iOS 11 or newer, and the soft buttons bar only
            // on Android Lollipop or newer; elsewhere they are taken as zero.
            if (!DeviceInfoAdapter.OSInfo.Is_iOS11_OrNewer())
            {
                statusBarHeightInPoints = 0;
            }
            if (!DeviceInfoAdapter.OSInfo.IsAndroidLollipopOrNewer())
            {
                softButtonsBarHeightInPoints = 0;
                softButtonsBarWidthInPoints = 0;
            }

            // Place ViewCancellable
            AbsoluteLayout.SetLayoutFlags(ViewCancellable, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(ViewCancellable, new Rectangle(0, 0, width - softButtonsBarWidthInPoints, LastHeight * (1 - layoutProportionalHeight)));
            ViewCancellable.IsVisible = true;

            // Place MainView
            AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.None);
            // Worked example: height 800 and proportion 0.6 put the cancellable area from 0 to 320
            // and the main view at 320, with height 480 minus the bar height chosen by OnPlatform;
            // a 48 point soft buttons bar width narrows every view to width minus 48.
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, LastHeight * (1 - layoutProportionalHeight), width - softButtonsBarWidthInPoints, LastHeight * layoutProportionalHeight - this.OnPlatform(statusBarHeightInPoints, softButtonsBarHeightInPoints)));
            MainView.IsVisible = true;

            // Place ToolBar view over main view
            AbsoluteLayout.SetLayoutFlags(ToolbarView, AbsoluteLayoutFlags.None);
            // With a toolbar height of 40 and the example above, the toolbar starts at 280,
            // overlapping the bottom of the cancellable area.
            AbsoluteLayout.SetLayoutBounds(ToolbarView, new Rectangle(0, LastHeight * (1 - layoutProportionalHeight) - _toolbarHeight, width - softButtonsBarWidthInPoints, _toolbarHeight));
            ToolbarView.IsVisible = true;

            return true;
        }

        protected bool ShouldLayout(double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                return false;
            }

            // LastWidth and LastHeight start at zero, so the first positive size passed in lays
            // out.
            if (LastWidth == width && LastHeight == height)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
