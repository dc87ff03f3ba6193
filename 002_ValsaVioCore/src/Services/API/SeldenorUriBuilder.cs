using MvvmCross;
using System;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public sealed class SeldenorUriBuilder : ISeldenorUriBuilder
    {
        public string UriForGPSWebservice(string service)
        {
            return "https://gpswebservice.vendor.example/GPSWebService/Sys/rest/" + service;
        }

        public string UriForLogin => "https://login.portal.example/authentication/login";

        public string UriForPasswordReset => "https://sinfoservice.portal.example/authentication/PWResetRequest";

        public string UriForUsergroup(string kundenNr, string username, string domain, string setting)
        {
            return "https://sinfoservice.portal.example:443/Settings/Setting/Organization:" + kundenNr + "&user:" + username + "&domain:" + domain + "&Setting:" + setting;
        }

        public string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter)
        {
            if (kundenNr == null)
                throw new ArgumentNullException("kundenNr");
            return string.Format("https://sinfoservice.vendor.example/workspace/{0}/{1}", kundenNr, userGuid) + "/Licenseinfos?LicRequestFilter=" + ((licenseFilter) ? 1 : 0);
        }
    }
}
