/*
 * Two API result states: OK, or invalid request values.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum ApiStatusCode
    {
        OK,
        InvalidRequestValues
    }
}
