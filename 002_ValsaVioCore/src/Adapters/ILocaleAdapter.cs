/*
 * Supplies the platform's current CultureInfo as a read-only property.
 */
using MvvmCross;
using System.Globalization;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocaleAdapter
    {
        CultureInfo CurrentCultureInfo { get; }

    }
}
