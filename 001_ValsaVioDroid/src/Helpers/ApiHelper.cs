using Android.OS;
using MvvmCross;

namespace ValsaVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class ApiHelper
    {
        /// <summary>
        /// TextView.SetCompoundDrawablesRelativeWithIntrinsicBounds exists from API 17 (Jelly Bean MR1).
        /// </summary>
        public static bool HasCompoundDrawablesRelativeWithIntrinsicBounds => Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;
    }
}
