/*
 * A date picker with a bindable HasUnderline flag, false by default and bound one way; nothing in
 * this class reads the flag.
 */
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty HasUnderlineProperty =
        BindableProperty.Create(
        propertyName: nameof(HasUnderline),
        returnType: typeof(bool),
        declaringType: typeof(ExtendedDatePicker),
        defaultValue: default(bool),
        defaultBindingMode: BindingMode.OneWay);
        public bool HasUnderline
        {
            get => (bool)GetValue(HasUnderlineProperty);
            set => SetValue(HasUnderlineProperty, value);
        }
    }
}
