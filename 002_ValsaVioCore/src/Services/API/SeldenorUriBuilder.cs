/*
 * Returns the fixed addresses of the portal services for GPS, login, password reset, user settings
 * and license info. Each address is passed through Backend, so one environment variable can point
 * all of them at another server.
 */
using MvvmCross;
using System;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public sealed class SeldenorUriBuilder : ISeldenorUriBuilder
    {
        public string UriForGPSWebservice(string service)
        {
            return Backend("https://gpswebservice.vendor.example/GPSWebService/Sys/rest/" + service);
        }

        public string UriForLogin => Backend("https://login.portal.example/authentication/login");

        public string UriForPasswordReset => Backend("https://sinfoservice.portal.example/authentication/PWResetRequest");

        public string UriForUsergroup(string kundenNr, string username, string domain, string setting)
        {
            // The values are concatenated unescaped. The ":443" belongs to the authority, so
            // Backend drops it together with the host when an override is set.
            return Backend("https://sinfoservice.portal.example:443/Settings/Setting/Organization:" + kundenNr + "&user:" + username + "&domain:" + domain + "&Setting:" + setting);
        }

        public string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter)
        {
            if (kundenNr == null)
                throw new ArgumentNullException("kundenNr");
            // licenseFilter true gives "1" and false gives "0". The Guid is written in its default
            // hyphenated form.
            return Backend(string.Format("https://sinfoservice.vendor.example/workspace/{0}/{1}", kundenNr, userGuid) + "/Licenseinfos?LicRequestFilter=" + ((licenseFilter) ? 1 : 0));
        }

        // VALSAVIO_BACKEND_URL, when set, replaces the scheme, host and port; the path stays.
        private static string Backend(string url)
        {
            string backend = Environment.GetEnvironmentVariable("VALSAVIO_BACKEND_URL");
            return string.IsNullOrEmpty(backend) ? url : backend.TrimEnd('/') + url.Substring(url.IndexOf('/', "https://".Length));
        }
    }
}
