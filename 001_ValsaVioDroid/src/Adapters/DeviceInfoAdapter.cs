using System.Globalization;
using Android.App;
using Android.Content.Res;
using Android.OS;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.Device;

namespace ValsaVio.Droid.Adapters
{
    /// <summary>
    /// Reads the screen and system bars from the application's resources on every access, so a
    /// rotation is reflected at once. Android has no safe-area insets.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DeviceInfoAdapter : IDeviceInfoAdapter
    {
        private static Resources Resources => Application.Context.Resources;

        public float ScreenWidthInPoints => Resources.Configuration.ScreenWidthDp;

        public float ScreenHeightInPoints => Resources.Configuration.ScreenHeightDp;

        public float StatusBarHeightInPoints => GetSystemDimensionInPoints("status_bar_height");

        /// <summary>
        /// The navigation bar lies along the bottom edge in portrait and along the side in
        /// landscape, so only one of height and width is non-zero at a time.
        /// </summary>
        public float SoftButtonsBarHeightInPoints =>
            Orientation == DeviceOrientation.Portrait ? GetSystemDimensionInPoints("navigation_bar_height") : 0;

        public float SoftButtonsBarWidthInPoints =>
            Orientation == DeviceOrientation.Landscape ? GetSystemDimensionInPoints("navigation_bar_width") : 0;

        public DeviceOrientation Orientation =>
            Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;

        public Thickness<float> SafeAreaInsets => new Thickness<float>();

        public DeviceInfo DeviceInfo => new DeviceInfo(Build.Manufacturer, Build.Model, Build.Device);

        /// <summary>
        /// The version's major number is the API level (21 for Lollipop), not the release name.
        /// </summary>
        public OSInfo OSInfo => new OSInfo(OSType.Android, Build.VERSION.Release, new System.Version((int)Build.VERSION.SdkInt, 0));

        public string DeviceLanguage => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        /// <summary>
        /// A dimension the system does not define counts as zero.
        /// </summary>
        private static float GetSystemDimensionInPoints(string name)
        {
            var id = Resources.GetIdentifier(name, "dimen", "android");
            return id > 0 ? Resources.GetDimensionPixelSize(id) / Resources.DisplayMetrics.Density : 0;
        }
    }
}
