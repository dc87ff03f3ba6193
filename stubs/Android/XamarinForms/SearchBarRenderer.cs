// Stands in for Xamarin.Forms.Platform.Android's stock SearchBar renderer: the search field is an
// EditText whose text is the SearchBar's; a touch focuses it, so the SearchBar gets Focused and
// Unfocused as on a device.
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(SearchBarRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class SearchBarRenderer : ViewRenderer<SearchBar, FormsEditText>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new FormsEditText(Context));
                Control.TextChanged += (sender, args) =>
                {
                    if (Element != null && Element.Text != Control.Text)
                    {
                        ((IElementController)Element).SetValueFromRenderer(SearchBar.TextProperty, Control.Text);
                    }
                };
            }
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Control.Hint = Element.Placeholder;
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == SearchBar.TextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            if (Control.Text != (Element.Text ?? string.Empty))
            {
                Control.Text = Element.Text;
            }
        }
    }
}
