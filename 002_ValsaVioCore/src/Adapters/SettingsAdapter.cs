/*
 * Stores the signed-in user's session data, licence flags and display preferences as typed
 * properties over a key-value store. Every property reads and writes through Settings. Settings
 * picks either the persistent preferences or an in-memory store on each access, according to
 * UsePermanentSettings, so flipping that flag redirects all later reads and writes. Most values
 * are written only by SaveUserInformation, SaveLicenseInformation and UpdateDomain, which fill
 * them from login, licence and usergroup responses. Flush puts many of them back to their
 * defaults. In permanent mode the password goes to secure storage instead of the preferences.
 */
using System;
using System.Linq;
using MvvmCross;
using Newtonsoft.Json;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.API;
using Xamarin.Essentials.Interfaces;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class SettingsAdapter : ISettingsAdapter
    {
        /// <summary>
        /// Backs the properties when UsePermanentSettings is true, and is also where an older
        /// plain-text password is read from and cleared.
        /// </summary>
        private readonly IPreferences _persistentSettings;
        private readonly IInMemorySettings _inMemorySettings;
        private readonly ISecureStorage _secureStorage;

        /// <summary>
        /// This is evaluated on each access, not cached, so the store used depends on
        /// UsePermanentSettings at the moment of the read or write.
        /// </summary>
        private IPreferences Settings => UsePermanentSettings ? _persistentSettings : _inMemorySettings;

        /// <summary>
        /// The constructor sets this to true; when it is false, every value, including the
        /// password, lives only in the in-memory store.
        /// </summary>
        public bool UsePermanentSettings { get; set; }

        #region Keys and Defaults

        /// <summary>
        /// Keys join a fixed prefix to the property name through nameof, so renaming a property
        /// changes its key and values stored under the old name are no longer found.
        /// </summary>
        private const string LoginKey = "ValsaVio.v1." + nameof(Login);
        private static readonly string LoginDefault = string.Empty;
        /// <summary>
        /// Only SaveUserInformation writes this, and Flush does not reset it.
        /// </summary>
        public string Login
        {
            get => Settings.Get(LoginKey, LoginDefault);
            private set => Settings.Set(LoginKey, value);
        }

        private const string PasswordKey = "ValsaVio.v1." + nameof(Password);
        private static readonly string PasswordDefault = string.Empty;
        /// <summary>
        /// Permanent settings keep the password in the secure storage; one that the preferences still
        /// hold from an earlier version moves there on the first read.
        /// </summary>
        public string Password
        {
            get
            {
                if (!UsePermanentSettings) return _inMemorySettings.Get(PasswordKey, PasswordDefault);
                // A null default tells an absent legacy entry apart from a stored empty string,
                // and an empty string still gets moved.
                var plainPassword = _persistentSettings.Get(PasswordKey, (string)null);
                if (plainPassword != null)
                {
                    // This runs the setter while UsePermanentSettings is true, so it writes to
                    // secure storage before the plain copy is cleared; if that write throws, the
                    // next line is skipped and the plain copy stays.
                    Password = plainPassword;
                    _persistentSettings.Set(PasswordKey, (string)null);
                }
                // Blocks on the asynchronous read; a missing entry yields the empty default
                // instead of null.
                return _secureStorage.GetAsync(PasswordKey).Result ?? PasswordDefault;
            }
            private set
            {
                // Waits for the secure write to complete before the setter returns.
                if (UsePermanentSettings) _secureStorage.SetAsync(PasswordKey, value).Wait();
                else _inMemorySettings.Set(PasswordKey, value);
            }
        }

        private const string UserFullNameKey = "ValsaVio.v1." + nameof(UserFullName);
        private static readonly string UserFullNameDefault = string.Empty;
        public string UserFullName
        {
            get => Settings.Get(UserFullNameKey, UserFullNameDefault);
            private set => Settings.Set(UserFullNameKey, value);
        }

        private const string UserIdKey = "ValsaVio.v1." + nameof(UserId);
        private static readonly string UserIdDefault = string.Empty;
        public string UserId
        {
            get => Settings.Get(UserIdKey, UserIdDefault);
            private set => Settings.Set(UserIdKey, value);
        }

        private const string SeldenorDataUsernameKey = "ValsaVio.v1." + nameof(SeldenorDataUsername);
        private static readonly string SeldenorDataUsernameDefault = string.Empty;
        public string SeldenorDataUsername
        {
            get => Settings.Get(SeldenorDataUsernameKey, SeldenorDataUsernameDefault);
            set => Settings.Set(SeldenorDataUsernameKey, value);
        }

        private const string SeldenorDomainKey = "ValsaVio.v1." + nameof(SeldenorDomain);
        private static readonly string SeldenorDomainDefault = string.Empty;
        public string SeldenorDomain
        {
            get => Settings.Get(SeldenorDomainKey, SeldenorDomainDefault);
            private set => Settings.Set(SeldenorDomainKey, value);
        }

        private const string SeldenorWebserviceURLKey = "ValsaVio.v1." + nameof(SeldenorWebserviceURL);
        private static readonly string SeldenorWebserviceURLDefault = string.Empty;
        public string SeldenorWebserviceURL
        {
            get => Settings.Get(SeldenorWebserviceURLKey, SeldenorWebserviceURLDefault);
            set => Settings.Set(SeldenorWebserviceURLKey, value);
        }

        private const string SeldenorUsernameKey = "ValsaVio.v1." + nameof(SeldenorUsername);
        private static readonly string SeldenorUsernameDefault = string.Empty;
        public string SeldenorUsername
        {
            get => Settings.Get(SeldenorUsernameKey, SeldenorUsernameDefault);
            set => Settings.Set(SeldenorUsernameKey, value);
        }

        private const string SeldenorAdrNrKey = "ValsaVio.v1." + nameof(SeldenorAdrNr);
        private static readonly string SeldenorAdrNrDefault = string.Empty;
        public string SeldenorAdrNr
        {
            get => Settings.Get(SeldenorAdrNrKey, SeldenorAdrNrDefault);
            private set => Settings.Set(SeldenorAdrNrKey, value);
        }

        /// <summary>
        /// Holds the usergroup response's single text value, while Usergroups holds its array.
        /// </summary>
        private const string UsergroupMasterKey = "ValsaVio.v1." + nameof(UsergroupMaster);
        private static readonly string UsergroupMasterDefault = string.Empty;
        public string UsergroupMaster
        {
            get => Settings.Get(UsergroupMasterKey, UsergroupMasterDefault);
            private set => Settings.Set(UsergroupMasterKey, value);
        }

        private const string UsergroupsKey = "ValsaVio.v1." + nameof(Usergroups);
        private static readonly string UsergroupsDefault = string.Empty;
        public string[] Usergroups
        {
            get
            {
                // The array is stored as one JSON string: ["a","b"] is kept as that text, and an
                // absent or empty entry reads back as a zero-length array.
                var serialized = Settings.Get(UsergroupsKey, UsergroupsDefault);
                return !string.IsNullOrEmpty(serialized) ? JsonConvert.DeserializeObject<string[]>(serialized) : new string[0];
            }
            set
            {
                // Null and empty arrays are both stored as the empty string, so both read back as
                // an empty array.
                if (value == null || !value.Any())
                {
                    Settings.Set(UsergroupsKey, UsergroupsDefault);
                    return;
                }
                var serialized = JsonConvert.SerializeObject(value);
                Settings.Set(UsergroupsKey, serialized);
            }
        }

        private const string DomainsKey = "ValsaVio.v1." + nameof(Domains);
        private static readonly string DomainsDefault = string.Empty;
        /// <summary>
        /// Uses the same JSON scheme as Usergroups and holds the domain names from the login
        /// response.
        /// </summary>
        public string[] Domains
        {
            get
            {
                var serialized = Settings.Get(DomainsKey, DomainsDefault);
                return !string.IsNullOrEmpty(serialized) ? JsonConvert.DeserializeObject<string[]>(serialized) : new string[0];
            }
            set
            {
                if (value == null || !value.Any())
                {
                    Settings.Set(DomainsKey, DomainsDefault);
                    return;
                }
                var serialized = JsonConvert.SerializeObject(value);
                Settings.Set(DomainsKey, serialized);
            }
        }

        private const string HasCalendarLicenseKey = "ValsaVio.v1." + nameof(HasCalendarLicense);
        /// <summary>
        /// Both licence flags read as false until SaveLicenseInformation writes them.
        /// </summary>
        private static readonly bool HasCalendarLicenseDefault = default;
        public bool HasCalendarLicense
        {
            get => Settings.Get(HasCalendarLicenseKey, HasCalendarLicenseDefault);
            private set => Settings.Set(HasCalendarLicenseKey, value);
        }

        private const string HasCatalogLicenseKey = "ValsaVio.v1." + nameof(HasCatalogLicense);
        private static readonly bool HasCatalogLicenseDefault = default;
        public bool HasCatalogLicense
        {
            get => Settings.Get(HasCatalogLicenseKey, HasCatalogLicenseDefault);
            private set => Settings.Set(HasCatalogLicenseKey, value);
        }

        /// <summary>
        /// These keys are literal instead of using nameof because the one TimelineInterval property
        /// is stored as two separate integers.
        /// </summary>
        private const string TimelineIntervalHoursKey = "ValsaVio.v1.TimelineIntervalHours";
        private static readonly int TimelineIntervalHoursDefault = 1;

        private const string TimelineIntervalMinutesKey = "ValsaVio.v1.TimelineIntervalMinutes";
        private static readonly int TimelineIntervalMinutesDefault = 0;

        public TimeSpan TimelineInterval
        {
            get
            {
                // Hours and minutes are checked separately on read: a stored 15 hours and 30
                // minutes reads back as 1:30, because only the out-of-range hours fall back to the
                // default.
                var hours = Settings.Get(TimelineIntervalHoursKey, TimelineIntervalHoursDefault);
                var minutes = Settings.Get(TimelineIntervalMinutesKey, TimelineIntervalMinutesDefault);
                if (hours < 1 || hours > 12)
                    hours = TimelineIntervalHoursDefault;
                if (minutes < 0 || minutes > 59)
                    minutes = TimelineIntervalMinutesDefault;
                return new TimeSpan(hours, minutes, 0);
            }
            set
            {
                // Accepts 1:00 through 12:00 inclusive, while 12:30 and 0:45 throw. Only the Hours
                // and Minutes components are stored, so seconds are dropped.
                if (value.Hours < 1 || value.Hours > 12 || (value.Hours == 12 && value.Minutes > 0))
                {
                    throw new ArgumentException("Hours should be in the range [1,12]");
                }
                Settings.Set(TimelineIntervalHoursKey, value.Hours);
                Settings.Set(TimelineIntervalMinutesKey, value.Minutes);
            }
        }

        /// <summary>
        /// Uses a different prefix from the other keys, and Flush does not reset these entries.
        /// </summary>
        private const string WebApiClientIdKey = "MySeldenor.v1.WebApiClientId";
        private static readonly Guid WebApiClientIdDefault = default;
        /// <summary>
        /// Each domain gets its own key: domain x uses the base key followed by .x. A domain with
        /// no stored id returns the empty Guid.
        /// </summary>
        public Guid GetWebApiClientId(string domain) => Settings.Get($"{WebApiClientIdKey}.{domain}", WebApiClientIdDefault);
        public void SetWebApiClientId(string domain, Guid clientId) => Settings.Set($"{WebApiClientIdKey}.{domain}", clientId);

        private const string ShowMaintenanceAppointmentsKey = "ValsaVio.v1." + nameof(ShowMaintenanceAppointments);
        private static readonly bool ShowMaintenanceAppointmentsDefault = default;
        public bool ShowMaintenanceAppointments
        {
            get => Settings.Get(ShowMaintenanceAppointmentsKey, ShowMaintenanceAppointmentsDefault);
            set => Settings.Set(ShowMaintenanceAppointmentsKey, value);
        }
        #endregion

        /// <summary>
        /// All three stores are required; permanent mode is on from the start, so values persist
        /// unless a caller switches it off.
        /// </summary>
        public SettingsAdapter(IPreferences permanentSettings, IInMemorySettings inMemorySettings, ISecureStorage secureStorage)
        {
            _persistentSettings = permanentSettings ?? throw new ArgumentNullException(nameof(permanentSettings));
            _inMemorySettings = inMemorySettings ?? throw new ArgumentNullException(nameof(inMemorySettings));
            _secureStorage = secureStorage ?? throw new ArgumentNullException(nameof(secureStorage));
            UsePermanentSettings = true;
        }

        /// <summary>
        /// Resets the user, service and licence values, the timeline interval and the maintenance
        /// flag in whichever store is currently selected. Login, Password, UsergroupMaster,
        /// Usergroups, Domains and the per-domain client ids keep their values.
        /// </summary>
        public void Flush()
        {
            UserFullName = UserFullNameDefault;
            UserId = UserIdDefault;
            SeldenorDataUsername = SeldenorDataUsernameDefault;
            SeldenorDomain = SeldenorDomainDefault;
            SeldenorWebserviceURL = SeldenorWebserviceURLDefault;
            SeldenorUsername = SeldenorUsernameDefault;
            SeldenorAdrNr = SeldenorAdrNrDefault;
            HasCalendarLicense = HasCalendarLicenseDefault;
            HasCatalogLicense = HasCatalogLicenseDefault;
            // The default of 1:00 passes the setter's range check, so this line cannot throw.
            TimelineInterval = new TimeSpan(TimelineIntervalHoursDefault, TimelineIntervalMinutesDefault, 0);
            ShowMaintenanceAppointments = ShowMaintenanceAppointmentsDefault;
        }

        /// <summary>
        /// Every argument is checked before any write, so a null argument leaves all stored values
        /// unchanged.
        /// </summary>
        public void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain, UsergroupResponseModel usergroup)
        {
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            if (domain == null)
            {
                throw new ArgumentNullException(nameof(domain));
            }
            if (usergroup == null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }
            Login = login;
            Password = password;
            // Joins first and last name with a space, so Ann and Lee give Ann Lee; a null part is
            // treated as empty, which leaves a lone leading or trailing space.
            UserFullName = string.Join(" ", model.Data.Prename, model.Data.Name);
            // The same response username fills both UserId and SeldenorDataUsername.
            UserId = model.Data.Username;
            SeldenorDataUsername = model.Data.Username;
            SeldenorDomain = domain.Name;
            SeldenorWebserviceURL = model.Data.DblibWebSrvcURI;
            SeldenorUsername = model.Data.SeldenorUserUsername;
            SeldenorAdrNr = model.Data.AdrNr.ToString();
            UsergroupMaster = usergroup.Data.ValueText;
            Usergroups = usergroup.Data.ValueArray;
            // Without a domain list, the stored list is cleared through the setter, which writes
            // the empty string.
            if (model.Data.Domains == null)
            {
                Domains = null;
                return;
            }
            // Keeps only each domain's name, in the order of the response list.
            Domains = model.Data.Domains.Select(d => d.Name).ToArray();
        }

        /// <summary>
        /// Copies just the two licence flags and leaves every other setting unchanged.
        /// </summary>
        public void SaveLicenseInformation(LicenseModel license)
        {
            HasCalendarLicense = license.IsCalendarAllowed;
            HasCatalogLicense = license.IsCatalogAllowed;
        }

        /// <summary>
        /// Switches the active domain and its usergroups only; the domain list, user data and
        /// credentials stay as SaveUserInformation left them.
        /// </summary>
        public void UpdateDomain(string domain, UsergroupResponseModel usergroup)
        {
            if (domain == null)
            {
                throw new ArgumentNullException(nameof(domain));
            }
            if (usergroup == null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }
            SeldenorDomain = domain;
            UsergroupMaster = usergroup.Data.ValueText;
            Usergroups = usergroup.Data.ValueArray;
        }
    }
}
