/*
 * Android renderer for ExtendedEntry that adds a clear button, a switchable underline, a
 * configurable return key and a forced unfocus requested from shared code. Native EditText
 * handlers are attached once, behind a flag and an API capability check, and Dispose removes them
 * when that flag is set. The clear icon is the end compound drawable: text changes show or hide
 * it, a touch on it empties the field, and losing focus hides it. Focus and return-key presses are
 * reported back to the element.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross;
using ValsaVio.Droid.Helpers;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ValsaVio.Droid.Renderers.ExtendedEntryRenderer))]

namespace ValsaVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Set once the native handlers are attached. It stops a later OnElementChanged from
        /// subscribing them twice and tells Dispose whether there is anything to remove.
        /// </summary>
        private bool _isListeningAlready;
        /// <summary>
        /// The EditText's original background, kept so the underline can be restored after
        /// SetBackground has removed it.
        /// </summary>
        private Drawable _defaultBackground;

        public ExtendedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // When the capability check is false, no handlers, return-key setup or background
            // capture happen, and Dispose skips its cleanup.
            if (Control != null && !_isListeningAlready && ApiHelper.HasCompoundDrawablesRelativeWithIntrinsicBounds)
            {
                _isListeningAlready = true;
                _defaultBackground = Control.Background;
                SetBackground();
                SetupReturnButton();
                Control.TextChanged += EditText_TextChanged;
                Control.FocusChange += EditText_FocusChange;
                Control.Touch += EditText_Touch;
                Control.EditorAction += EditText_EditorAction;
            }

            if (e.NewElement != null)
            {
                // Moves the force-unfocus subscription from the old element to the new one, so a
                // reused renderer stops reacting to the old element.
                if (e.OldElement != null)
                {
                    ((ExtendedEntry)e.OldElement).ForceUnfocusRequested -= Element_ForceUnfocusRequested;
                }
                
                ExtendedElement.ForceUnfocusRequested += Element_ForceUnfocusRequested;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clear-button and underline changes are handled here and are not passed to base.
            // Every other property goes to the base renderer.
            if (e.PropertyName == ExtendedEntry.HasClearButtonProperty.PropertyName)
            {
                if (ApiHelper.HasCompoundDrawablesRelativeWithIntrinsicBounds)
                {
                    Invalidate();
                }
            }
            else if (e.PropertyName == ExtendedEntry.HasUnderlineProperty.PropertyName)
            {
                SetBackground();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void SetBackground()
        {
            // Control.Background is changed only when it differs from the wanted state: the
            // captured default is restored, or the background is removed.
            if (ExtendedElement.HasUnderline)
            {
                if (Control.Background == null)
                {
                    Control.Background = _defaultBackground;
                }
            }
            else if (Control.Background != null)
            {
                Control.Background = null;
            }
        }
        
        private void EditText_Touch(object sender, TouchEventArgs e)
        {
            if (ExtendedElement.HasClearButton && e.Event.Action == MotionEventActions.Up)
            {
                if (!string.IsNullOrEmpty(Control.Text))
                {
                    Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.close_icon, 0);
                }

                // Index 2 is the right-hand compound drawable. The text is cleared when the touch
                // X lies between Control.Right minus the drawable width and Control.Right. For
                // example, with Right 500 and a 48-pixel icon, X from 452 to 500 clears.
                if (Control.GetCompoundDrawables()[2] != null)
                {
                    var drawable = Control.GetCompoundDrawables()[2];
                
                    if (e.Event.GetX() >= Control.Right - drawable.Bounds.Width() && 
                        e.Event.GetX() <= Control.Right)
                    {
                        Control.Text = string.Empty;
                        e.Handled = false;
                        return;
                    }
                }
            }
            // Handled stays false on every path, so the EditText's own touch handling still runs.
            e.Handled = false;
        }

        private void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Keeps the end icon in step with the text: it is shown while there is text and
            // removed when the text becomes empty.
            if (ExtendedElement.HasClearButton)
            {
                if (!string.IsNullOrEmpty(Control.Text))
                {
                    Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.close_icon, 0);
                }
                else
                {
                    Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
                }
            }
        }

        private void EditText_FocusChange(object sender, FocusChangeEventArgs e)
        {
            // Reports native focus to the element first, then hides the clear icon on focus loss.
            // The icon returns on the next text change or touch.
            ExtendedElement.SetIsFocusedProperty(e.HasFocus);

            if (ExtendedElement.HasClearButton && !e.HasFocus)
            {
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }

        private void EditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (ExtendedElement == null)
            {
                return;
            }

            // ImeAction.Done is not always triggered: the "go to next input" button raises ImeAction.Next instead.
            
            if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next)
            {
                // Both Next and Done complete the entry. Marking the action handled consumes it,
                // so Android's default Next or Done behaviour is not applied.
                ExtendedElement.RaiseCompleted();
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup mirrors OnElementChanged and runs only if that method attached the handlers.
            if (_isListeningAlready)
            {
                if (ExtendedElement != null)
                {
                    ExtendedElement.ForceUnfocusRequested -= Element_ForceUnfocusRequested;
                }
                _isListeningAlready = false;
                _defaultBackground = null;
                Control.TextChanged -= EditText_TextChanged;
                Control.FocusChange -= EditText_FocusChange;
                Control.Touch -= EditText_Touch;
                Control.EditorAction -= EditText_EditorAction;
            }
            
            base.Dispose(disposing);
        }

        private void SetupReturnButton()
        {
            if (ExtendedElement == null)
            {
                return;
            }

            // Default and any unlisted value fall back to Unspecified, which leaves the choice of
            // action to the keyboard.
            switch (ExtendedElement.ReturnKeyType)
            {
                case ExtendedEntry.ReturnKeyTypes.Next:
                    Control.ImeOptions = ImeAction.Next;
                    break;
                case ExtendedEntry.ReturnKeyTypes.Done:
                    Control.ImeOptions = ImeAction.Done;
                    break;
                case ExtendedEntry.ReturnKeyTypes.Default:
                default:
                    Control.ImeOptions = ImeAction.Unspecified;
                    break;
            }
        }
        
        /// <summary>
        /// Clears native focus and hides the keyboard, and also sets the element's focused state to
        /// false directly.
        /// </summary>
        private void Element_ForceUnfocusRequested(object sender, System.EventArgs e)
        {
            Control.ClearFocus();
            Control.HideKeyboard();
            ExtendedElement.SetIsFocusedProperty(false);
        }

        /// <summary>
        /// Null when no element is attached. Otherwise Element is cast to ExtendedEntry, and the
        /// cast throws if a different Entry type is attached.
        /// </summary>
        public ExtendedEntry ExtendedElement => Element == null ? null : (ExtendedEntry) Element;
    }
}
