/*
 * A plain View with bindable IsRunning and Color properties. Setting IsRunning shows or hides the
 * view, and the class has no drawing of its own.
 */
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class IndeterminateProgressBar : View
    {
        /// <summary>
        /// The changed callback does not run for the default value. A new bar is still visible,
        /// because IsVisible also defaults to true.
        /// </summary>
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
            nameof(IsRunning),
            typeof(bool),
            typeof(IndeterminateProgressBar),
            true,
            BindingMode.TwoWay,
            propertyChanged: OnIsRunningChanged);

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color),
            typeof(Color),
            typeof(IndeterminateProgressBar),
            Color.Default,
            BindingMode.TwoWay);

        public bool IsRunning
        {
            get => (bool) GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        public Color Color
        {
            get => (Color) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        private static void OnIsRunningChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The as-cast yields null for any other bindable, and the null check then skips it.
            var item = bindable as IndeterminateProgressBar;
            if (item != null)
            {
                // Reads IsRunning instead of newvalue; once the change is applied both hold the
                // same value.
                item.IsVisible = item.IsRunning;
            }
        }
    }
}
