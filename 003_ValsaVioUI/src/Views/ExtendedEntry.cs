/*
 * Extends the Forms entry with bindable flags and replaces its focus and completion events with
 * versions split by platform. On iOS, handlers of Focused, Unfocused and Completed attach to the
 * base entry's events. On other platforms they go to the _focused, _unfocused and _completed
 * delegates instead. Those are raised only from this class: changing IsFocused or calling
 * SetIsFocusedProperty raises a focus event through OnIsFocusedPropertyChanged, and RaiseCompleted
 * raises _completed. ForceUnfocus unfocuses directly on iOS and elsewhere asks
 * ForceUnfocusRequested subscribers to do it.
 */
using Xamarin.Forms;
using System;
using MvvmCross;
using ValsaVio.UI.Helpers;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// HasClearButton, HasUnderline and ReturnKeyType are stored bindable values only; no code
        /// in this class reads them.
        /// </summary>
        public static readonly BindableProperty HasClearButtonProperty =
        BindableProperty.Create(
        propertyName: nameof(HasClearButton),
        returnType: typeof(bool),
        declaringType: typeof(ExtendedEntry),
        defaultValue: default(bool),
        defaultBindingMode: BindingMode.OneWay
        );

        public bool HasClearButton
        {
            get => (bool)GetValue(HasClearButtonProperty);
            set => SetValue(HasClearButtonProperty, value);
        }

        public static readonly BindableProperty HasUnderlineProperty =
        BindableProperty.Create(
        propertyName: nameof(HasUnderline),
        returnType: typeof(bool),
        declaringType: typeof(ExtendedEntry),
        defaultValue: default(bool),
        defaultBindingMode: BindingMode.OneWay
        );

        public bool HasUnderline
        {
            get => (bool)GetValue(HasUnderlineProperty);
            set => SetValue(HasUnderlineProperty, value);
        }

        public static readonly BindableProperty ReturnKeyTypeProperty =
        BindableProperty.Create(
            propertyName: nameof(ReturnKeyType),
            returnType: typeof(ReturnKeyTypes),
            declaringType: typeof(ExtendedEntry),
            defaultValue: ReturnKeyTypes.Default,
            defaultBindingMode: BindingMode.OneWay
        );

        public enum ReturnKeyTypes
        {
            Default,  // Return
            Next,     // Next
            Done,     // Done
        }

        public ReturnKeyTypes ReturnKeyType
        {
            get => (ReturnKeyTypes)GetValue(ReturnKeyTypeProperty);
            set => SetValue(ReturnKeyTypeProperty, value);
        }

        /// <summary>
        /// Because the new events hide the base ones, a handler added through a reference typed as
        /// Entry still attaches to the base event on every platform.
        /// </summary>
        public event EventHandler<FocusEventArgs> _focused;
        public new event EventHandler<FocusEventArgs> Focused
        {
            add
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Focused += value;
                }
                else
                {
                    _focused += value;
                }
            }
            remove
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Focused -= value;
                }
                else
                {
                    _focused -= value;
                }
            }
        }

        public event EventHandler<FocusEventArgs> _unfocused;
        public new event EventHandler<FocusEventArgs> Unfocused
        {
            add
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Unfocused += value;
                }
                else
                {
                    _unfocused += value;
                }
            }
            remove
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Unfocused -= value;
                }
                else
                {
                    _unfocused -= value;
                }
            }
        }

        /// <summary>
        /// Every change of this value runs OnIsFocusedPropertyChanged; setting the same value again
        /// raises nothing, because bindable properties call the change callback only on a real
        /// change.
        /// </summary>
        public static readonly BindableProperty IsFocusedProperty =
            BindableProperty.Create(propertyName: nameof(IsFocused),
                returnType: typeof(bool),
                declaringType: typeof(ExtendedEntry),
                defaultValue: default(bool),
                propertyChanged: OnIsFocusedPropertyChanged,
                defaultBindingMode: BindingMode.OneWay);

        /*
         * For Android & UWP proper IsFocused, this does not work on iOS
         */

        public new bool IsFocused
        {
            get
            {
                // On iOS the getter reports the base entry's own focus state and ignores
                // IsFocusedProperty.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return base.IsFocused;
                }
                return (bool)GetValue(IsFocusedProperty);
            }
            set
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    throw new InvalidOperationException("Setting IsFocused directly is not supported on iOS");
                }
                SetValue(IsFocusedProperty, value);
            }
        }

        /*
         * For iOS proper IsFocus, this does not work on Android or UWP
         */
        public void SetIsFocusedProperty(bool value)
        {
            // Unlike the IsFocused setter, this has no iOS check, so it changes the stored value,
            // and fires the change callback, on every platform.
            SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var entry = bindable as ExtendedEntry;

            if (entry == null)
            {
                return;
            }

            // Writing the value back is a no-op through the property system.
            entry.SetIsFocusedProperty((bool)newvalue);

            // On iOS this reads base.IsFocused, so the raised event follows the native focus
            // rather than the new value; elsewhere it follows the new value. Example on Android:
            // setting IsFocused to true invokes _focused with a FocusEventArgs whose IsFocused is
            // true.
            if (entry.IsFocused)
            {
                entry.OnFocused();
            }
            else
            {
                entry.OnUnfocus();
            }
        }

        private void OnFocused()
        {
            _focused?.Invoke(this, new FocusEventArgs(this, true));
        }

        private void OnUnfocus()
        {
            _unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        public event EventHandler ForceUnfocusRequested;
        /// <summary>
        /// Forcefully Unfocus, this is used as a workaround for issues with Android events
        /// </summary>

        public void ForceUnfocus()
        {
            // On iOS the base Unfocus is used directly, even when the entry is not focused.
            if (this.IsiOS())
            {
                base.Unfocus();
                return;
            }

            // Elsewhere an unfocused entry returns at once. A focused one only raises
            // ForceUnfocusRequested, leaving the unfocusing to its handlers, and IsFocused stays
            // unchanged until something sets it.
            if (IsFocused == false)
            {
                return;
            }

            ForceUnfocusRequested?.Invoke(this, EventArgs.Empty);
        }


        /* Completed Event for Done overriding on iOS */
        public event EventHandler _completed;
        /// <summary>
        /// On platforms other than iOS, nothing raises these handlers except RaiseCompleted.
        /// </summary>
        public new event EventHandler Completed
        {
            add
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Completed += value;
                }
                else
                {
                    _completed += value;
                }
            }
            remove
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    base.Completed -= value;
                }
                else
                {
                    _completed -= value;
                }
            }
        }

        public void RaiseCompleted()
        {
            _completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
