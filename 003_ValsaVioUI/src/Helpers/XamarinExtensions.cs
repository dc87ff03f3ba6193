/*
 * Extension methods callable on any object, with the receiver ignored, that pick a value or answer
 * a check from the current Xamarin.Forms platform and device idiom.
 */
using MvvmCross;
using System;
using Xamarin.Forms;

namespace ValsaVio.UI.Helpers
{
    [Preserve(AllMembers = true)]
    public static class XamarinExtensions
    {
        /// <summary>
        /// Only iOS and Android map to an argument; any other platform string throws rather than
        /// falling back to either value.
        /// </summary>
        public static T OnPlatform<T>(this object ignored, T iOS, T Android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return Android;
                default:
                    throw new InvalidOperationException($"Platform {Device.RuntimePlatform} is not supported");
            }
        }

        /// <summary>
        /// Phone and Tablet are the only idioms handled, so Desktop, TV, Watch or Unsupported
        /// throw.
        /// </summary>
        public static T OnIdiom<T>(this object ignored, T phone, T tablet)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    throw new InvalidOperationException($"Idiom {Device.Idiom} is not supported");
            }
        }

        /// <summary>
        /// Unlike OnPlatform and OnIdiom, these checks return false on an unknown platform or idiom
        /// instead of throwing.
        /// </summary>
        public static bool IsiOS(this object ignored) => Device.RuntimePlatform == Device.iOS;

        public static bool IsAndroid(this object ignored) => Device.RuntimePlatform == Device.Android;

        public static bool IsPhone(this object ignored) => Device.Idiom == TargetIdiom.Phone;

        public static bool IsTablet(this object ignored) => Device.Idiom == TargetIdiom.Tablet;
    }
}
