// Stands in for Xamarin.Forms.Platform.Android's stock SearchBar renderer: the search field is an
// EditText whose text is the SearchBar's; a touch focuses it, so the SearchBar gets Focused and
// Unfocused as on a device.
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(SearchBarRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class SearchBarRenderer : InputViewRenderer<SearchBar>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }
    }
}
