using System.Linq;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class StringExtensions
    {
        /// <summary>
        /// Joins the values with the separator, skipping null and empty ones, so no separator is
        /// left dangling: ("a", null, "b") with " / " gives "a / b".
        /// </summary>
        public static string JoinNonEmpty(string separator, string[] values)
        {
            return string.Join(separator, values.Where(value => !string.IsNullOrEmpty(value)));
        }
    }
}
