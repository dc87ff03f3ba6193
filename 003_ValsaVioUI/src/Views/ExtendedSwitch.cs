/*
 * Gives Switch a bindable Color property that defaults to Color.Default and binds two-way. The
 * class stores the value and does not apply it to the switch.
 */
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedSwitch : Switch
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color),
            typeof(Color),
            typeof(ExtendedSwitch),
            Color.Default,
            BindingMode.TwoWay);

        public Color Color
        {
            get => (Color) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
