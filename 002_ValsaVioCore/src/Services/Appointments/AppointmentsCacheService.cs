/*
 * Keeps an in-memory, week-by-week store of appointments fetched from the web service, using
 * connection and login values from the settings adapter. GetWeeklyAppointmentsAsync maps a date to
 * a week key. It then either answers from the store or loads that week's range through
 * LoadWeeklyAppointmentsAsync and LoadAppointmentsAsync, and stores the list under the key.
 * Callers then read the flattened Cache property and filter it themselves. A semaphore with one
 * slot makes loading and FlushCacheAsync run one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.Services.API;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class AppointmentsCacheService : IAppointmentsCacheService
    {
        private readonly IApiService _apiService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILocaleAdapter _localeAdapter;
        private readonly ILogger<AppointmentsCacheService> _logger;

        /// <summary>
        /// Maps a week key from GetKeyForWeek to the appointments returned by the last successful
        /// load of that week.
        /// </summary>
        private readonly ConcurrentDictionary<int, IList<AppointmentModel>> _cache;

        /// <summary>
        /// With a count of one, a second request for the same uncached week waits, then finds the
        /// entry the first request stored, unless it asks to invalidate.
        /// </summary>
        private readonly SemaphoreSlim _refreshingSemaphore;

        private readonly DateTimeFormatInfo _dateTimeFormat;
        private readonly Calendar _calendar;

        public AppointmentsCacheService(IApiService apiService, ISettingsAdapter settingsAdapter, ILocaleAdapter localeAdapter, ILogger<AppointmentsCacheService> logger)
        {
            _apiService = apiService;
            _settingsAdapter = settingsAdapter;
            _localeAdapter = localeAdapter;
            _logger = logger;

            _cache = new ConcurrentDictionary<int, IList<AppointmentModel>>();
            _refreshingSemaphore = new SemaphoreSlim(1);

            CultureInfo cultureInfo = localeAdapter.CurrentCultureInfo;
            _dateTimeFormat = cultureInfo.DateTimeFormat;
            _calendar = cultureInfo.Calendar;
        }

        public IEnumerable<AppointmentModel> Cache
        {
            get
            {
                // Flattens all cached weeks into one sequence; it is read without the semaphore,
                // and ConcurrentDictionary enumeration tolerates writes made during it.
                return
                    _cache.SelectMany(
                        next => next.Value);
            }
        }

        public async Task<ApiClientResponse<IList<AppointmentModel>, string>> LoadAppointmentsAsync(
            DateTime from, DateTime to)
        {
            // This check sits outside the try, so a reversed range reaches the caller as an
            // exception rather than as an error response.
            if (to < from)
            {
                throw new ArgumentException("to to must be later date than from");
            }

            try
            {
                var getAppointmentsResponse = await Task.Run(
                    async () => await _apiService.GetAppointmentsAsync(_settingsAdapter.SeldenorWebserviceURL,
                        _settingsAdapter.SeldenorDomain, _settingsAdapter.SeldenorUsername, _settingsAdapter.Login,
                        _settingsAdapter.Password, from, to, _settingsAdapter.ShowMaintenanceAppointments));

                // A non-OK status turns StatusMessage into the error; otherwise the Appointments
                // list becomes the data.
                return getAppointmentsResponse.StatusCode != ApiStatusCode.OK
                    ? new ApiClientResponse<IList<AppointmentModel>, string>(getAppointmentsResponse.StatusMessage)
                    : new ApiClientResponse<IList<AppointmentModel>, string>(getAppointmentsResponse.Appointments);
            }
            catch (Exception exception)
            {
                // Any exception from the service call, including one thrown inside Task.Run, is
                // logged and returned as an error response carrying its message.
                _logger.LogError(exception, "Cannot get appointments");
                return new ApiClientResponse<IList<AppointmentModel>, string>(exception.Message);
            }
        }

        public Task<ApiClientResponse<IList<AppointmentModel>, string>> LoadWeeklyAppointmentsAsync(DateTime date)
        {
            DayOfWeek firstDayOfWeek = _localeAdapter.CurrentCultureInfo.DateTimeFormat.FirstDayOfWeek;
            DateTime from = date.StartOfWeek(firstDayOfWeek);
            // The range covers seven days inclusive, for example from Monday 28.12.2026 to Sunday
            // 03.01.2027.
            DateTime to = from.AddDays(6).Date;

            return LoadAppointmentsAsync(from, to);
        }

        public int GetKeyForWeek(DateTime date)
        {
            // The week's first day as yyyyMMdd, computed as LoadWeeklyAppointmentsAsync does, so a
            // week spanning New Year has one key: Mon 28.12.2026 and Fri 01.01.2027 give 20261228.
            DateTime from = date.StartOfWeek(_localeAdapter.CurrentCultureInfo.DateTimeFormat.FirstDayOfWeek);
            return from.Year * 10000 + from.Month * 100 + from.Day;
        }

        public async Task<ApiClientResponse<int, string>> GetWeeklyAppointmentsAsync(DateTime date, bool invalidate)
        {
            await _refreshingSemaphore.WaitAsync();

            try
            {
                _logger.LogDebug("Requested appointments for date {0}", date);
                var key = GetKeyForWeek(date);

                // With invalidate false, a cached week is answered from memory with its count;
                // with true the week is reloaded.
                if (!invalidate && _cache.ContainsKey(key))
                {
                    _logger.LogDebug("Cache already contains {0} appointment(s) for week {1}", _cache[key].Count, key);
                    return new ApiClientResponse<int, string>(_cache[key].Count);
                }

                var loadWeekAppointmentsResponse = await LoadWeeklyAppointmentsAsync(date.Date);
                if (loadWeekAppointmentsResponse.IsOk)
                {
                    // Only a successful load replaces the entry; on failure any existing entry for
                    // the week is kept, even when invalidate was set.
                    _cache[key] = loadWeekAppointmentsResponse.Data;
                    return new ApiClientResponse<int, string>(loadWeekAppointmentsResponse.Data.Count);
                }

                return new ApiClientResponse<int, string>(loadWeekAppointmentsResponse.Error);
            }
            finally
            {
                // Released in finally so that a thrown exception cannot leave later callers
                // waiting forever.
                _refreshingSemaphore.Release();
            }
        }

        public async Task FlushCacheAsync()
        {
            await _refreshingSemaphore.WaitAsync();

            try
            {
                // Drops every week, so the next GetWeeklyAppointmentsAsync for any date reloads
                // from the service.
                _cache.Clear();
            }
            finally
            {
                _refreshingSemaphore.Release();
            }
        }
    }
}
