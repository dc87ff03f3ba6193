// Stands in for the maker's checkbox view (package Seldenor.CheckBox.Core, not to be had): a view
// whose IsToggled state is bound two-way by default, so a toggle on the device reaches the view model.
using Xamarin.Forms;

namespace Seldenor.CheckBox.Core
{
    public class CheckBox : View
    {
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }
    }
}
