/*
 * Gives the app's version string, asking the package manager for this package's info on each read.
 */
using Android.App;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Droid.Adapters
{
    /// <summary>
    /// The versionName of the installed package.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AppInfoAdapter : IAppInfoAdapter
    {
        public string AppVersion
        {
            get
            {
                var context = Application.Context;
                // Flags 0 asks only for the basic package info, which carries VersionName.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }
    }
}
