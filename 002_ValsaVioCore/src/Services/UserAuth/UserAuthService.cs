/*
 * Logs a user in by calling the login API, checking that the response is a success with at least
 * one domain, asking the license service which apps the user may open, and picking a domain,
 * through the caller's picker unless exactly one exists. It then fetches the usergroup and stores
 * credentials, login response, domain, usergroup and license in settings before refreshing the
 * domain service. Authentication state is read from the user id in settings, so it exists only
 * once those settings hold one. Changing domain and logging out both flush the appointments cache
 * and the domain service. Failures come back as (false, message) tuples instead of exceptions.
 */
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.API;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ValsaVio.Core.Localization;
using ValsaVio.Core.Services.Appointments;

namespace ValsaVio.Core.Services.UserAuth
{
    /// <summary>
    /// User authentication service.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UserAuthService : IUserAuthService
    {
        #region Private read-only fields

        private readonly IApiService _apiService;

        private readonly ILicenseValidationService _licenseValidationService;

        /// <summary>
        /// Appointments cache, flushed on log out and whenever the domain changes.
        /// </summary>
        private readonly IAppointmentsCacheService _weeklyCacheService;

        private readonly ISeldenorDomainService _seldenorDomainService;

        private readonly ISettingsAdapter _settingsAdapter;

        private readonly INetworkStatsAdapter _networkStatsAdapter;

        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;

        /// <summary>
        /// Built in the constructor from the locale adapter and indexed by resource key to get
        /// localized error messages.
        /// </summary>
        private readonly LocalizedResources _localizedResources;

        private readonly ILogger<UserAuthService> _log;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthService"/> class.
        /// Dependencies initialized by MvvmCross IOC (see: <see cref="Core.Bootstrap.CoreAppStart"/>).
        /// </summary>
        /// <param name="apiService"></param>
        /// <param name="licenseValidationService"></param>
        /// <param name="weeklyCacheService"></param>
        /// <param name="seldenorDomainService"></param>
        /// <param name="settingsAdapter"></param>
        /// <param name="networkStatsAdapter"></param>
        /// <param name="exceptionReporterAdapter"></param>
        /// <param name="localeAdapter"></param>
        /// <param name="log"></param>
        public UserAuthService(
            IApiService apiService,
            ILicenseValidationService licenseValidationService,
            IAppointmentsCacheService weeklyCacheService,
            ISeldenorDomainService seldenorDomainService,
            ISettingsAdapter settingsAdapter,
            INetworkStatsAdapter networkStatsAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILocaleAdapter localeAdapter,
            ILogger<UserAuthService> log)
        {
            _apiService = apiService;
            _licenseValidationService = licenseValidationService;
            _weeklyCacheService = weeklyCacheService;
            _seldenorDomainService = seldenorDomainService;
            _settingsAdapter = settingsAdapter;
            _networkStatsAdapter = networkStatsAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _localizedResources = new LocalizedResources(localeAdapter);
            _log = log;
        }

        /// <inheritdoc />
        public bool IsAuthenticated => !string.IsNullOrEmpty(_settingsAdapter.UserId);

        /// <inheritdoc />
        public async Task<(bool IsUserLoggedIn, string ErrorMessage)> LogInAsync(string login, string password, bool permanentLogin, Func<IEnumerable<string>, Task<string>> pickerFunc)
        {
            // Only the login name is logged, never the password.
            _log.LogDebug("Logging in as " + login + "...");

            try {
                //  Log user information
                var measurer = new Stopwatch();
                // The stopwatch runs inside the task around just the API call, so its time leaves
                // out thread-pool scheduling; it is reported further down only when the response
                // passes validation.
                var result = await Task.Run(async () => {
                    measurer.Start();
                    var resultModel = await _apiService.LogInAsync(new LoginRequestModel(login, password));
                    measurer.Stop();
                    return resultModel;
                });

                //  When result is incorrect, return
                if (!await Task.Run(() => IsLoginResultValid(result)))
                    return (false, result?.Result ?? _localizedResources["UserAuthServiceErrorUnableToConnect"]);

                // Network timing is recorded only for valid logins, so rejected attempts never
                // reach the stats.
                _networkStatsAdapter.LogNetworkCall("IApiService.LoginAsync", measurer.ElapsedMilliseconds);

                //  Get user's licence
                var license = await Task.Run(async () => await _licenseValidationService.GetsLicenseAsync(result));

                // Matches the LicenseModel.NoLicense value that GetsLicenseAsync returns when
                // license data or app ids are missing, or when none of the three known app ids is
                // present and unexpired.
                if (license == LicenseModel.NoLicense) {
                    _log.LogWarning("User has no GPS Tracker license.");
                    return (false, _localizedResources["UserAuthServiceErrorNoLicense"]);
                }

                //  Get user's domain
                var domain = await PickDomainAsync(result.Data.Domains, pickerFunc, false);
                // The domain is null when the picker returns nothing or a name not in the list;
                // that path returns no error message, unlike the failures, which all carry one.
                if (domain != null)
                {
                    //  Get user's additional information and save all user settings
                    var usergroup = await Task.Run(async () => await _apiService.GetUsergroupAsync(result.Data.AdrNr.ToString(), login, password, domain.Name));

                    _settingsAdapter.UsePermanentSettings = permanentLogin;
                    // IsAuthenticated reads _settingsAdapter.UserId, so the finally block reports
                    // user info only if these settings now hold a user id.
                    _settingsAdapter.SaveUserInformation(login, password, result, domain, usergroup);
                    _settingsAdapter.SaveLicenseInformation(license);

                    // Runs only after the new domain and user data have been written to settings.
                    await _seldenorDomainService.RefreshAsync();

                    return (true, null);
                }

                return (false, null);
            }
            catch (Exception ex) {
                // Any exception from the API, license check, picker or settings ends here, and its
                // message is returned to the caller.
                _log.LogWarning(ex, "Cannot execute login request");
                return (false, ex.Message);
            }
            finally {
                // Runs on every exit, including the early returns and the catch; if settings still
                // hold an earlier user id, that user's info is sent to the exception reporter.
                if (IsAuthenticated)
                    _exceptionReporterAdapter.SetUserInfo(_settingsAdapter.UserId, _settingsAdapter.UserFullName);
            }
        }

        /// <inheritdoc />
        public async Task<bool> LogOutAsync()
        {
            _log.LogDebug("Logging out...");

            // Reporter info is cleared first, then the caches, and settings last; none of these
            // calls is guarded, so an exception propagates to the caller and the method never
            // returns false.
            _exceptionReporterAdapter.RemoveUserInfo();

            await _weeklyCacheService.FlushCacheAsync();

            await _seldenorDomainService.FlushAsync();

            _settingsAdapter.Flush();

            return true;
        }

        #region Password

        /// <inheritdoc />
        public async Task<(bool IsSuccess, string ErrorMessage)> ResetPasswordAsync(string email)
        {
            _log.LogDebug("Resetting password for {0}", email);

            try {
                //  Retrieve user password lost
                var measurer = new Stopwatch();
                var result = await Task.Run(async () => {
                    measurer.Start();
                    var resultModel = await _apiService.ResetPasswordAsync(new UserPasswordLostRequestModel(email, false));
                    measurer.Stop();
                    return resultModel;
                });
                // Timing is logged only for successful requests.
                if (result.IsSuccess)
                    _networkStatsAdapter.LogNetworkCall("IApiService.ResetPasswordAsync", measurer.ElapsedMilliseconds);

                return (result.IsSuccess, result.Result);
            }
            catch (Exception ex) {
                _log.LogError(ex, "Cannot reset password");
                return (false, ex.Message);
            }
        }

        #endregion

        #region Domain

        /// <inheritdoc />
        public async Task<(string Domain, string Error)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickerFunc)
        {
            var domains = _settingsAdapter.Domains;
            // The picker gets the stored domain names; an empty or null choice means no selection
            // and returns (null, null) with nothing changed.
            var selected = await pickerFunc(domains);
            if (string.IsNullOrEmpty(selected))
            {
                _log.LogDebug("No domain has been selected");
                return (null, null);
            }

            _log.LogDebug("A new domain has been selected: {0}", selected);

            try
            {
                // Uses the stored credentials and SeldenorAdrNr; if this call throws, UpdateDomain
                // never runs and the old domain stays in settings.
                var usergroup = await Task.Run(async () => await _apiService.GetUsergroupAsync(_settingsAdapter.SeldenorAdrNr, _settingsAdapter.Login, _settingsAdapter.Password, selected));

                //  Save everything, purge weekly cache
                _settingsAdapter.UpdateDomain(selected, usergroup);
                // Cached appointments and domain data are flushed only after the new domain is
                // saved.
                await _weeklyCacheService.FlushCacheAsync();
                await _seldenorDomainService.FlushAsync();

                return (selected, null);
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot update domain");
                return (null, ex.Message);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        ///  Gets domain(s) from response data. Asks user to select a domain if more than one is available.
        /// </summary>
        /// <param name="domains"></param>
        /// <param name="pickerFunc"></param>
        /// <param name="forcePickerUI"></param>
        /// <returns></returns>
        private async Task<LoginResponseModel.DomainModel> PickDomainAsync(IList<LoginResponseModel.DomainModel> domains, Func<IEnumerable<string>, Task<string>> pickerFunc, bool forcePickerUI)
        {
            // The picker is shown when forced or when the count is not exactly one: 3 domains show
            // the picker, while 1 domain is taken directly. In LogInAsync zero domains cannot
            // reach here, because IsLoginResultValid rejects them.
            if (forcePickerUI || domains.Count != 1) {
                var value = await pickerFunc(domains.Select(item => item.Name));

                // Returns the first domain whose name equals the choice; with duplicate names the
                // first wins, and a cancelled or unknown choice gives null.
                return domains.FirstOrDefault(item => item.Name == value);
            }

            return domains.First();
        }

        private bool IsLoginResultValid(LoginResponseModel result)
        {
            // Valid only when the response is a success and lists at least one domain; a null
            // result or null Domains gives false.
            return result?.IsSuccess == true && result.Data.Domains?.Any() == true;    //  Data cannot be null since result is success
        }

        #endregion
    }
}
