/*
 * Holds the signed-in user's settings: identity, credentials, domains, user groups, licenses and
 * calendar preferences. Most of these are read-only, and explicit save methods fill them from
 * login, user group and license responses.
 */
using ValsaVio.Core.Models.API;
using System;

namespace ValsaVio.Core.Adapters
{
    public interface ISettingsAdapter
    {
        bool UsePermanentSettings { get; set; }
        string UserFullName { get; }
        string UserId { get; }
        string SeldenorDataUsername { get; }
        string SeldenorDomain { get; }
        string SeldenorWebserviceURL { get; }
        string SeldenorUsername { get; }
        string SeldenorAdrNr { get; }
        string Login { get; }
        string Password { get; }
        string[] Domains { get; }
        string UsergroupMaster { get; }
        string[] Usergroups { get; }
        bool HasCalendarLicense { get; }
        bool HasCatalogLicense { get; }
        TimeSpan TimelineInterval { get; set; }
        bool ShowMaintenanceAppointments { get; set; }

        /// <summary>
        /// Web API client ids are keyed by domain, so each domain string maps to its own Guid
        /// through this getter and its setter.
        /// </summary>
        Guid GetWebApiClientId(string domain);
        void SetWebApiClientId(string domain, Guid clientId);
        void Flush();
        void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain, UsergroupResponseModel usergroup);
        void SaveLicenseInformation(LicenseModel license);

        /// <summary>
        /// Takes the new domain together with that domain's user group response.
        /// </summary>
        void UpdateDomain(string domain, UsergroupResponseModel usergroup);
    }
}
