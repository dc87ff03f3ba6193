/*
 * Extends Label with bindable slots for a tap command and a double-tap command, a parameter for
 * each, and a FixAndroidShift flag. The class only stores these values: nothing in it reads them
 * or invokes the commands. Each property defaults to null or false and binds two-way unless a
 * binding sets another mode.
 */
using System.Windows.Input;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedLabel : Label
    {
        #region Bindables

        /// <summary>
        /// With TwoWay as the default mode, a binding that names no mode also writes back to its
        /// source when the view's property is set.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
            "TapCommand",
            typeof(ICommand),
            typeof(ExtendedLabel),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// The parameter is typed object, so any value can travel with TapCommand.
        /// </summary>
        public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create(
            "TapCommandParameter",
            typeof(object),
            typeof(ExtendedLabel),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Registered like TapCommand but kept separate, so a double tap can bind its own command.
        /// </summary>
        public static readonly BindableProperty DoubleTapCommandProperty = BindableProperty.Create(
            "DoubleTapCommand",
            typeof(ICommand),
            typeof(ExtendedLabel),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty DoubleTapCommandParameterProperty = BindableProperty.Create(
            "DoubleTapCommandParameter",
            typeof(object),
            typeof(ExtendedLabel),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Defaults to false, so the flag stays off unless set or bound.
        /// </summary>
        public static readonly BindableProperty FixAndroidShiftProperty = BindableProperty.Create(
            "FixAndroidShift",
            typeof(bool),
            typeof(ExtendedLabel),
            false,
            BindingMode.TwoWay);

        #endregion

        #region Properties

        public ICommand TapCommand
        {
            // Returns null when nothing is set, because the registered default is null.
            get { return (ICommand) GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public object TapCommandParameter
        {
            get { return GetValue(TapCommandParameterProperty); }
            set { SetValue(TapCommandParameterProperty, value); }
        }

        public ICommand DoubleTapCommand
        {
            get { return (ICommand) GetValue(DoubleTapCommandProperty); }
            set { SetValue(DoubleTapCommandProperty, value); }
        }

        public object DoubleTapCommandParameter
        {
            get { return GetValue(DoubleTapCommandParameterProperty); }
            set { SetValue(DoubleTapCommandParameterProperty, value); }
        }

        public bool FixAndroidShift
        {
            // The cast cannot fail, because the property is typed bool with a false default and
            // GetValue never returns null for it.
            get { return (bool) GetValue(FixAndroidShiftProperty); }
            set { SetValue(FixAndroidShiftProperty, value); }
        }

        #endregion
    }
}
