/*
 * Chooses how a URL value is encoded, or None to leave it unencoded.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum UrlEncodeMode
    {
        UrlEncoded,
        EscapedUriString,
        EscapedDataString,
        None
    }
}
