/*
 * Builds staff item view models from the shared appointments cache, for one appointment, one day,
 * one construction site or one appointment group. Each public method filters the cache of
 * IAppointmentsCacheService to staff entries, orders them where needed, and turns each match into
 * a StaffItemViewModel through the MvvmCross view model loader. The lookups by appointment first
 * check that the appointment is in the cache. GetStaffCacheAsync instead loads the week's
 * appointments before filtering, so it can run on a cache that is not yet filled. The day and site
 * results pass through GetGroupedStaffData, which puts a group header before each group's staff
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class StaffService : IStaffService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        /// <summary>
        /// The cache is read by every method here; only GetStaffCacheAsync asks it to load data.
        /// </summary>
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<StaffService> _logger;

        public StaffService(IMvxViewModelLoader viewModelLoader, IAppointmentsCacheService appointmentsCacheService, ILogger<StaffService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }
        
        public Task<IList<StaffItemViewModel>> GetStaffDataAsync(AppointmentModel appointment)
        {
            // The check runs on the calling thread before any work is queued. On a miss, an
            // already completed task with an empty list is returned and nothing is filtered.
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<StaffItemViewModel>) new List<StaffItemViewModel>(0));
            }

            return Task.Run<IList<StaffItemViewModel>>(() =>
            {
                // Check if our appointment is an absence
                if (appointment.IsAbsenceModel())
                {
                    // For an absence, only the user's own staff entries with the same AuftrNr and
                    // Datum are kept, ordered by appointment time.
                    return _appointmentsCacheService.Cache
                        .Where(next => next.AuftrNr == appointment.AuftrNr 
                                       && next.Datum == appointment.Datum 
                                       && next.IsStaffModel() 
                                       && next.IsMyAppointment)
                        .OrderByAppointmentTime()
                        .Select(next => (StaffItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffItemViewModel>(), next, null, null))
                        .ToList();
                }

                // Otherwise every staff entry with the same AuftrNr and Datum is kept. Ordering by
                // !IsMyAppointment puts the user's own entries first, because false sorts before
                // true. Entries are then ordered by time within each part.
                return _appointmentsCacheService.Cache
                    .Where(next => next.AuftrNr == appointment.AuftrNr 
                                   && next.Datum == appointment.Datum 
                                   && next.IsStaffModel())
                    .OrderBy(next => !next.IsMyAppointment)
                    .ThenByAppointmentTime()
                    .Select(next => (StaffItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffItemViewModel>(), next, null, null))
                    .ToList();
            });
        }

        public Task<ApiClientResponse<IEnumerable<IMvxViewModel>, string>> GetStaffCacheAsync(DateTime day, bool refresh)
        {
            return Task.Run(async () =>
            {
                // The refresh flag is passed on to the cache service. On error, the response
                // carries only the error and no staff items.
                var appointments = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                if (appointments.HasError)
                {
                    return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(appointments.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", appointments.Data);

                // Datum.Date is compared with day as passed, so entries match only when day has no
                // time of day. The query is lazy and runs when GetGroupedStaffData enumerates it.
                var staffItems = _appointmentsCacheService.Cache
                    .Where(next => next.Datum.Date == day && next.IsStaffModel())
                    .Select(next => (StaffItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffItemViewModel>(), next, null, null));

                return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(GetGroupedStaffData(staffItems));
            });
        }
        
        public Task<IList<IMvxViewModel>> GetStaffDataForConstructionSiteAsync(AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<IMvxViewModel>) new List<IMvxViewModel>(0));
            }

            return Task.Run<IList<IMvxViewModel>>(() =>
            {
                // Matching is by Datum and PrjDescr instead of AuftrNr, so staff from different
                // orders at the same site and time are gathered together.
                var results = _appointmentsCacheService.Cache
                    .Where(next => next.Datum == appointment.Datum && next.PrjDescr == appointment.PrjDescr && next.IsStaffModel())
                    .OrderBy(next => !next.IsMyAppointment)
                    .ThenByAppointmentTime()
                    .Select(next => (StaffItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffItemViewModel>(), next, null, null));

                return GetGroupedStaffData(results);
            });
        }

        public Task<IList<StaffItemViewModel>> GetStaffDataForGroupAsync(AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<StaffItemViewModel>) new List<StaffItemViewModel>(0));
            }

            // An appointment with a null or empty IDAppGruppe gives an empty list without
            // filtering the cache.
            if (string.IsNullOrEmpty(appointment.IDAppGruppe))
            {
                _logger.LogDebug("Requested staff data for a group with empty IDAppGruppe, ignoring...");
                return Task.FromResult((IList<StaffItemViewModel>) new List<StaffItemViewModel>(0));
            }

            return Task.Run<IList<StaffItemViewModel>>(() =>
            {
                return _appointmentsCacheService.Cache
                    .Where(next => next.Datum == appointment.Datum && next.IDAppGruppe == appointment.IDAppGruppe && next.IsStaffModel())
                    .OrderBy(next => !next.IsMyAppointment)
                    .ThenByAppointmentTime()
                    .Select(next => (StaffItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffItemViewModel>(), next, null, null))
                    .ToList();
            });
        }

        /// <summary>
        /// Groups are ordered by anchor key, and each group's header is loaded from its first
        /// item's Model. GroupBy keeps the incoming order inside each group. For example, items
        /// with anchors B, A, B give [header A, A item, header B, first B item, second B item].
        /// </summary>
        private List<IMvxViewModel> GetGroupedStaffData(IEnumerable<StaffItemViewModel> staffItems)
        {
            var groups = staffItems
                .GroupBy(next => next.Model.GetGroupingAnchor())
                .OrderBy(next => next.Key);

            // The capacity counts one header per group plus all items. For example, groups of 3
            // and 1 items give 2 + 4 = 6.
            var results = new List<IMvxViewModel>(groups.Count() + groups.Sum(next => next.Count()));

            foreach (var group in groups)
            {
                results.Add((StaffGroupViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<StaffGroupViewModel>(), group.First().Model, null, null));
                results.AddRange(group);
            }

            return results;
        }
    }
}
