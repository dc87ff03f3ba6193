/*
 * The two orientations that IDeviceInfoAdapter reports; Portrait is the default value.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public enum DeviceOrientation
    {
        Portrait,
        Landscape,
    }
}
