/*
 * Lists three web service API kinds: RestAPI, WebAPIv1 and WebAPIv2.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum SeldenorWebServiceVersion
    {
        RestAPI,
        WebAPIv1,
        WebAPIv2
    }
}
