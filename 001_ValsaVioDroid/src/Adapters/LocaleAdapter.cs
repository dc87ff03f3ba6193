using System.Globalization;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Droid.Adapters
{
    /// <summary>
    /// The device culture, read on every access so a change of the system language applies.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LocaleAdapter : ILocaleAdapter
    {
        public CultureInfo CurrentCultureInfo => CultureInfo.CurrentCulture;
    }
}
