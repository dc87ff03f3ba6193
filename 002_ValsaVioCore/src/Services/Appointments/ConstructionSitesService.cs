/*
 * Builds the flat list for one day's construction sites: it fetches the weekly appointments
 * through the appointments cache service, keeps that day's construction-site entries, and turns
 * them into item view models, each run headed by a group view model. All of this runs inside
 * Task.Run, and a fetch error comes back as the response error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class ConstructionSitesService : IConstructionSitesService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<ConstructionSitesService> _logger;

        public ConstructionSitesService(IMvxViewModelLoader viewModelLoader,
            IAppointmentsCacheService appointmentsCacheService,
            ILogger<ConstructionSitesService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        public Task<ApiClientResponse<IEnumerable<IMvxViewModel>, string>> GetCacheAsync(DateTime day, bool refresh)
        {
            return Task.Run(async () =>
            {
                var result = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                // On a failed fetch no list is built, and the caller gets only the error.
                if (result.HasError)
                    return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(result.Error);

                _logger.LogDebug("Cache contains {0} appointment(s)", result.Data);

                // Only entries whose date part equals day match, so day must carry no time of day.
                // Entries sharing a PrjDescr collapse to their first one, and projects are sorted
                // by that description.
                var siteGroups = _appointmentsCacheService.Cache
                    .Where(next => next.Datum.Date == day && next.IsConstructionSiteModel())
                    .GroupBy(next => next.PrjDescr)
                    .OrderBy(next => next.Key)
                    .Select(next =>
                    {
                        var model = next.First();
                        return (ConstructionSiteItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<ConstructionSiteItemViewModel>(), model, null);
                    })
                    .ToList()
                    .GroupBy(next => next.Model.IsNoteModel())
                    .OrderBy(next => next.Key);

                // ToList above means the site view models are loaded once, though siteGroups is
                // enumerated here twice and again by the loop. Non-note sites come first, since
                // false sorts before true. Example: sites A and B plus note N give [header A, A,
                // B, header N, N], with a capacity of 2 + 3 = 5.
                var items = new List<IMvxViewModel>(siteGroups.Count() + siteGroups.Sum(next => next.Count()));
                foreach (var siteGroup in siteGroups)
                {
                    items.Add((ConstructionSiteGroupViewModel)
                              _viewModelLoader.LoadViewModel(new MvxViewModelRequest<ConstructionSiteGroupViewModel>(), siteGroup.First().Model, null));
                    items.AddRange(siteGroup);
                }

                return new ApiClientResponse<IEnumerable<IMvxViewModel>, string>(items);
            });
        }
    }
}
