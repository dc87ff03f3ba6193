using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;

namespace ValsaVio.Core.Services.UserAuth
{
    /// <summary>
    /// License validation service.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LicenseValidationService : ILicenseValidationService
    {

        #region Private constant fields

        private const string CalendarAppIdKey = "V_RES_APP";

        private const string CatalogAppIdKey = "V_RES_APP_BF";

        private const string FullAccessAppIdKey = "V_RESSPL_BF";

        #endregion

        #region Private read-only fields

        private readonly IApiService _apiService;

        private readonly ILogger<LicenseValidationService> _log;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseValidationService"/> class.
        /// Dependencies initialized by MvvmCross IOC (see: <see cref="Core.Bootstrap.CoreAppStart"/>).
        /// </summary>
        /// <param name="apiService"></param>
        /// <param name="log"></param>
        public LicenseValidationService(IApiService apiService, ILogger<LicenseValidationService> log)
        {
            _apiService = apiService;
            _log = log;
        }

        /// <inheritdoc />
        public async Task<LicenseModel> GetsLicenseAsync(LoginResponseModel result)
        {
            if (result == null)
                throw new ArgumentNullException(nameof(result));

            // A missing Data, a null Guid list or an empty Guid list is rejected before any API
            // call; only the first guid is used.
            if (result.Data == null || result.Data.Guid == null || !result.Data.Guid.Any())
                throw new ArgumentException("Model has no user guid", nameof(result));

            var adrNr = result.Data.AdrNr;
            var guid = result.Data.Guid.First();

            var licenseModel = await _apiService.GetLicenseInfoAsync(adrNr.ToString(), guid);

            // A missing response or missing Data counts as no licence rather than an error.
            if (licenseModel?.Data == null) {
                _log.LogWarning("Unable to retrieve license info");
                return LicenseModel.NoLicense;
            }

            //  User has a wildcard license which means that he can access all apps.
            if (licenseModel.Data.IgnoreAppLicenses) {
                _log.LogDebug("User has a wildcard license");
                return new LicenseModel(true, true, true); // Tracker, Calendar, Catalog
            }

            //  Verify if license contains proper app ids
            if (licenseModel.Data.AppIds == null) {
                _log.LogWarning("Unable to retrieve license info");
                return LicenseModel.NoLicense;
            }

            //  Verify if the current user has appropriate app id with valid date
            var keys = new Dictionary<string, bool> { { CalendarAppIdKey, false }, { CatalogAppIdKey, false }, { FullAccessAppIdKey, false } };
            // The keys are copied to a list because the loop writes into the dictionary, and
            // enumerating the dictionary directly while writing would throw.
            var keysList = keys.Keys.ToList();

            for (var i = 0; i < keysList.Count; i++) {
                var key = keysList[i];
                // Only the first entry with a matching AppId is checked, so a later duplicate with
                // a newer date is ignored.
                var app = licenseModel.Data.AppIds.FirstOrDefault(x => x.AppId == key);

                if (app == null) {
                    _log.LogWarning("{0} app id has not been not found", key);
                    continue;
                }

                // The comparison is against today's date, so a key that expires today still counts
                // as valid for the rest of the day.
                if (app.ExpiredDate < DateTime.Now.Date) {
                    _log.LogWarning("{0} app id license has expired", key);
                    continue;
                }

                keys[key] = true;
            }

            //  Analyze licenses - according to AppID we decide which UserMode is available
            var hasCatalogAccess = keys[CatalogAppIdKey] || keys[FullAccessAppIdKey];
            var hasCalendarAccess = keys[CalendarAppIdKey] || keys[FullAccessAppIdKey];

            // The first constructor flag is true whenever any key is valid, even a key that grants
            // neither calendar nor catalog access.
            return keys.Any(x => x.Value)
                ? new LicenseModel(true, hasCalendarAccess, hasCatalogAccess)
                : LicenseModel.NoLicense;
        }
    }
}
