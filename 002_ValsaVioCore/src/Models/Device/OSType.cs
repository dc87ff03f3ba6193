/*
 * The two supported platforms, iOS and Android; iOS is the default value.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public enum OSType
    {
        iOS,
        Android
    }
}
