// Stands in for the Android init calls of three plugins: FFImageLoading.Forms
// (CachedImageRenderer.Init), the maker's checkbox (Seldenor.CheckBox.Android.CheckBoxRenderer.Init)
// and Rg.Plugins.Popup (Popup.Init). On a device they keep the renderers from being linked away
// and hand over the activity; here they only record that they ran.
using Android.Content;

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static bool? FastRendererEnabled { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            IsInitialized = true;
            FastRendererEnabled = enableFastRenderer;
        }
    }
}

namespace Seldenor.CheckBox.Android
{
    public class CheckBoxRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static Context Context { get; private set; }

        public static void Init(Context context) => Context = context;
    }
}
