/*
 * Builds the row list for one day's absences. It first makes sure the week holding day is loaded
 * through the shared appointments cache. It then wraps that day's absence entries in
 * AbsenceViewModels and groups them by LSTA in ascending order. The result is one flat list in
 * which each group's header view model comes right before its members.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using System.Collections.Generic;
using System.Linq;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class AbsencesService : IAbsencesService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<AbsencesService> _logger;

        public AbsencesService(IMvxViewModelLoader viewModelLoader, IAppointmentsCacheService appointmentsCacheService, ILogger<AbsencesService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        public Task<ApiClientResponse<IEnumerable<IMvxViewModel>, string>> GetAbsenceCacheAsync(DateTime day, bool refresh)
        {
            return Task.Run(async () =>
            {
                // refresh is passed on as the cache's invalidate flag, so true reloads the whole
                // week even when it is already cached.
                var requestResult = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                if (requestResult.HasError)
                {
                    return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(requestResult.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", requestResult.Data);
                // Cache spans every cached week, so this filter does the narrowing to one day; day
                // is compared as given, so only a midnight value can match.
                var absences = _appointmentsCacheService.Cache.Where(next => next.Datum.Date == day && next.IsAbsenceModel());
                var absenceItems = absences.Select(next => _viewModelLoader.LoadViewModel(new MvxViewModelRequest<AbsenceViewModel>(), next, null, null) as AbsenceViewModel);
                var absenceGroups = absenceItems.GroupBy(next => next.Model.LSTA).OrderBy(next => next.Key);

                // Capacity is one header per group plus every item: groups of 2 and 1 absences
                // give 2 + 3 = 5, laid out as header, item, item, header, item.
                var result = new List<IMvxViewModel>(absenceGroups.Count() + absenceGroups.Sum(next => next.Count()));
                foreach (var absenceGroup in absenceGroups)
                {
                    // The header is built from the first member's model, because every member of
                    // the group shares its LSTA.
                    result.Add(_viewModelLoader.LoadViewModel(new MvxViewModelRequest<AbsenceGroupViewModel>(), absenceGroup.First().Model, null, null) as AbsenceGroupViewModel);
                    result.AddRange(absenceGroup);
                }

                return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(result);
            });
        }
    }
}
