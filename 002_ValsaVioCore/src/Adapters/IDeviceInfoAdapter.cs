/*
 * Exposes read-only device facts for the shared core: screen and system-bar sizes in points,
 * orientation, safe-area insets, device and OS details, and the device language.
 */
using MvvmCross;
using ValsaVio.Core.Models.Device;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IDeviceInfoAdapter
    {
        float ScreenWidthInPoints { get; }
        float ScreenHeightInPoints { get; }
        float StatusBarHeightInPoints { get; }
        float SoftButtonsBarHeightInPoints { get; }
        float SoftButtonsBarWidthInPoints { get; }
        DeviceOrientation Orientation { get; }

        /// <summary>
        /// Insets are a Thickness of float, with one value per screen edge.
        /// </summary>
        Thickness<float> SafeAreaInsets { get; }
        DeviceInfo DeviceInfo { get; }
        OSInfo OSInfo { get; }
        string DeviceLanguage { get; }

    }
}
