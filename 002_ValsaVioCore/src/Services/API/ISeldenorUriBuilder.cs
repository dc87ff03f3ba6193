/*
 * Builds backend URIs as strings: fixed ones for login and password reset, and parameterised ones
 * for user group and license lookups.
 */
using MvvmCross;
using System;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ISeldenorUriBuilder
    {
        string UriForLogin { get; }
        string UriForPasswordReset { get; }

        string UriForUsergroup(string kundenNr, string username, string domain, string setting);
        string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter);
    }
}
