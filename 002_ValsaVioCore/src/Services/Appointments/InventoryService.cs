/*
 * Produces InventoryItemViewModel collections for inventory entries in the shared appointments
 * cache. GetAllInventoryDataAsync loads the week for a day and returns every cached inventory
 * entry, or passes back the load error. The three per-appointment lookups load nothing themselves.
 * They need the given appointment to be in Cache already, return an empty list otherwise, and then
 * collect inventory entries on the same Datum that share its AuftrNr, PrjDescr or IDAppGruppe,
 * ordered by OrderByAppointmentTime. Those three lists are materialised with ToList inside
 * Task.Run, so the view models exist by the time the task completes.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System.Collections.Generic;
using ValsaVio.Core.Models.API;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class InventoryService : IInventoryService
    {
        readonly IMvxViewModelLoader _viewModelLoader;
        readonly ILogger<InventoryService> _logger;
        readonly IAppointmentsCacheService _appointmentsCacheService;

        public InventoryService(IMvxViewModelLoader viewModelLoader, IAppointmentsCacheService appointmentsCacheService, ILogger<InventoryService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        /// <summary>
        /// Collects inventory entries of the same order, matching both AuftrNr and Datum.
        /// </summary>
        public Task<IList<InventoryItemViewModel>> GetInventoryDataAsync(AppointmentModel appointment)
        {
            // This check runs synchronously on the caller's thread. A miss returns an already
            // completed task holding an empty list, so callers get an empty list rather than null.
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult<IList<InventoryItemViewModel>>(new List<InventoryItemViewModel>(0));
            }

            return Task.Run<IList<InventoryItemViewModel>>(() =>
            {
                // ToList forces the loader calls to run inside Task.Run rather than later on the
                // caller's thread.
                return (from next in _appointmentsCacheService.Cache.Where(next => next.AuftrNr == appointment.AuftrNr && next.Datum == appointment.Datum && next.IsInventoryModel()).OrderByAppointmentTime()
                                                  select (InventoryItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<InventoryItemViewModel>(), next, null, null)).ToList();
            });
        }

        /// <summary>
        /// Unlike the lookups around it, this one fetches the week first and returns a deferred
        /// sequence, so view models are built on enumeration.
        /// </summary>
        public Task<ApiClientResponse<IEnumerable<InventoryItemViewModel>, string>> GetAllInventoryDataAsync(DateTime day, bool refresh)
        {
            return Task.Run(async () =>
            {
                var response = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                if (response.HasError)
                {
                    return new ApiClientResponse<IEnumerable<InventoryItemViewModel>, string>(response.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", response.Data);

                // Takes every inventory entry in Cache, with no date filter and no ordering.
                var inventories = _appointmentsCacheService.Cache.Where(next => next.IsInventoryModel());
                return new ApiClientResponse<IEnumerable<InventoryItemViewModel>, string>(inventories.Select(next =>
                    (InventoryItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<InventoryItemViewModel>(), next, null, null)));
            });
        }

        /// <summary>
        /// Collects same-day inventory entries whose PrjDescr text equals the appointment's.
        /// </summary>
        public Task<IList<InventoryItemViewModel>> GetInventoryDataForConstructionSiteAsync(AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult<IList<InventoryItemViewModel>>(new List<InventoryItemViewModel>(0));
            }

            return Task.Run<IList<InventoryItemViewModel>>(() =>
            {
                return (from next in _appointmentsCacheService.Cache.Where(next => next.Datum == appointment.Datum && next.PrjDescr == appointment.PrjDescr && next.IsInventoryModel()).OrderByAppointmentTime()
                        select (InventoryItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<InventoryItemViewModel>(), next, null, null)).ToList();
            });
        }

        public Task<IList<InventoryItemViewModel>> GetInventoryDataForGroupAsync(AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult<IList<InventoryItemViewModel>>(new List<InventoryItemViewModel>(0));
            }

            // Without this check, an empty id would match every same-day inventory entry whose
            // IDAppGruppe is also empty.
            if (string.IsNullOrEmpty(appointment.IDAppGruppe))
            {
                _logger.LogDebug("Requested inventory data for a group with empty IDAppGruppe, ignoring...");
                return Task.FromResult<IList<InventoryItemViewModel>>(new List<InventoryItemViewModel>(0));
            }

            return Task.Run<IList<InventoryItemViewModel>>(() =>
            {
                // Filters by both Datum and group id, so entries of the group on other days are
                // left out.
                return (from next in _appointmentsCacheService.Cache.Where(next => next.Datum == appointment.Datum && next.IDAppGruppe == appointment.IDAppGruppe && next.IsInventoryModel()).OrderByAppointmentTime()
                        select (InventoryItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<InventoryItemViewModel>(), next, null, null)).ToList();
            });
        }
    }
}
