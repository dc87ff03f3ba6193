/*
 * OS type, display version name and numeric version, with extension checks for a minimum Android
 * or iOS major version.
 */
using System;
using MvvmCross;

namespace ValsaVio.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public sealed class OSInfo
    {
        public OSType Type { get; }

        public string VersionName { get; }

        public System.Version Version { get; }

        public OSInfo(OSType osType, string versionName, System.Version version)
        {
            Type = osType;
            VersionName = versionName ?? throw new ArgumentNullException(nameof(versionName));
            Version = version;
        }
    }

    [Preserve(AllMembers = true)]
    public static class OSInfoExtensions
    {
        public static bool IsAndroidLollipopOrNewer(this OSInfo info)
        {
            // Only the major part counts: 21.0 passes and 20.9 fails, and any non-Android type
            // returns false.
            return info.Type == OSType.Android && info.Version.Major >= 21;
        }

        public static bool Is_iOS11_OrNewer(this OSInfo info)
        {
            // Same rule for iOS: 11.0 and above pass.
            return info.Type == OSType.iOS && info.Version.Major >= 11;
        }
    }
}
