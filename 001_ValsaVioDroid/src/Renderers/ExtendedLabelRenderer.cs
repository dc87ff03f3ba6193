/*
 * Android renderer for ExtendedLabel that turns taps and double taps into command execution and
 * keeps text alignment applied after text changes. One DoubleTapTouchListener is installed on the
 * native view when the first element attaches. Handlers for its Tap and DoubleTap events are added
 * or removed as each command becomes set or null, and two flags track those subscriptions. Each
 * handler runs its command only when the label is enabled and CanExecute accepts the command's
 * parameter.
 */
using System.ComponentModel;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using MvvmCross;
using ValsaVio.Droid.Helpers;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(ValsaVio.Droid.Renderers.ExtendedLabelRenderer))]

namespace ValsaVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// One listener per renderer, shared by tap and double-tap handling. It is created on first
        /// attach and released in Dispose.
        /// </summary>
        private DoubleTapTouchListener _tapListener;

        /// <summary>
        /// Record whether each handler is currently subscribed, so repeated updates never add it
        /// twice or try to remove it when it is absent.
        /// </summary>
        private bool _listeningTaps;
        private bool _listeningDoubleTaps;

        public ExtendedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Only the first attach sets up touch handling. A later element swap keeps the
            // existing listener and subscriptions.
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Clickable = true;
                _tapListener = new DoubleTapTouchListener(Context);
                UpdateTapListener();
                UpdateDoubleTapListener();
                Control.SetOnTouchListener(_tapListener);
            }
        }

        private void UpdateTapListener()
        {
            if (ExtendedElement.TapCommand != null)
            {
                if (!_listeningTaps)
                {
                    _tapListener.Tap += Handle_Tap;
                    _listeningTaps = true;
                }
            }
            else if (_listeningTaps)
            {
                _tapListener.Tap -= Handle_Tap;
                _listeningTaps = false;
            }
        }

        private void UpdateDoubleTapListener()
        {
            if (ExtendedElement.DoubleTapCommand != null)
            {
                if (!_listeningDoubleTaps)
                {
                    _tapListener.DoubleTap += Handle_DoubleTap;
                    _listeningDoubleTaps = true;
                }
            }
            else if (_listeningDoubleTaps)
            {
                _tapListener.DoubleTap -= Handle_DoubleTap;
                _listeningDoubleTaps = false;
            }
        }

        private void Handle_Tap(object sender, System.EventArgs e)
        {
            var view = ExtendedElement;
            if (view != null && view.IsEnabled && view.TapCommand != null)
            {
                ICommand cmd = view.TapCommand;

                // The same parameter goes to CanExecute and Execute. A false CanExecute silently
                // ignores the tap.
                if (cmd.CanExecute(view.TapCommandParameter))
                {
                    cmd.Execute(view.TapCommandParameter);
                }
            }
        }

        private void Handle_DoubleTap(object sender, System.EventArgs e)
        {
            var view = ExtendedElement;
            if (view != null && view.IsEnabled && view.DoubleTapCommand != null)
            {
                ICommand cmd = view.DoubleTapCommand;

                if (cmd.CanExecute(view.DoubleTapCommandParameter))
                {
                    cmd.Execute(view.DoubleTapCommandParameter);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                // Text changes go to base first, then gravity is reapplied from the element's
                // alignments. The command checks are skipped because this property cannot match
                // them.
                base.OnElementPropertyChanged(sender, e);
                UpdateGravity();
                return;
            }

            // A command bound or changed after the element attached subscribes or unsubscribes
            // its handler.
            if (e.PropertyName == ExtendedLabel.TapCommandProperty.PropertyName)
            {
                UpdateTapListener();
            }
            else if (e.PropertyName == ExtendedLabel.DoubleTapCommandProperty.PropertyName)
            {
                UpdateDoubleTapListener();
            }
            
            base.OnElementPropertyChanged(sender, e);
        }

        private void UpdateGravity()
        {
            // Combines the horizontal and vertical alignment flags into one Gravity value, then
            // requests a layout pass so the change is applied.
            Control.Gravity = Element.HorizontalTextAlignment.ToHorizontalGravityFlags() |
                                Element.VerticalTextAlignment.ToVerticalGravityFlags();
            RequestLayout();
        }
        
        protected override void Dispose(bool disposing)
        {
            // Removing both handlers is harmless even if one was never subscribed, because
            // removing an absent delegate does nothing.
            if (disposing && _tapListener != null)
            {
                Control.SetOnTouchListener(null);

                _tapListener.Tap -= Handle_Tap;
                _tapListener.DoubleTap -= Handle_DoubleTap;
                _tapListener = null;
            }

            base.Dispose(disposing);
        }

        public override void ChildDrawableStateChanged(Android.Views.View child)
        { 
            base.ChildDrawableStateChanged(child);
            // When FixAndroidShift is set, assigning the same text again makes the TextView
            // reprocess it on every drawable-state change of a child.
            if (ExtendedElement.FixAndroidShift)
            {
                Control.Text = Control.Text;
            }
        }

        private ExtendedLabel ExtendedElement => (ExtendedLabel)Element;
    }
}
