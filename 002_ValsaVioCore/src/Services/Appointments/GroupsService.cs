/*
 * Builds calendar item view models for group appointments from the shared weekly appointments
 * cache. Each method first asks IAppointmentsCacheService for the week containing the given date,
 * passing refresh through. Any load error is returned unchanged in the ApiClientResponse.
 * Otherwise the method filters the service's Cache and turns each match into an
 * AppointmentViewModel through the MvvmCross view-model loader. The returned sequences are
 * deferred LINQ queries, so view models are created only when the caller enumerates the result,
 * and again on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class GroupsService : IGroupsService
    {
        readonly IMvxViewModelLoader _viewModelLoader;
        readonly IAppointmentsCacheService _appointmentsCacheService;
        readonly ILogger<GroupsService> _logger;

        public GroupsService(IMvxViewModelLoader viewModelLoader, IAppointmentsCacheService appointmentsCacheService, ILogger<GroupsService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        /// <summary>
        /// Returns appointments of type Gruppe plus entries accepted by IsNoteModelForGroups,
        /// sorted by Bezeichnung.
        /// </summary>
        public Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllGroupItemsAsync(DateTime day, bool refresh)
        {
            return Task.Run(async () =>
            {
                var response = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);

                if (response.HasError)
                {
                    return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(response.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", response.Data);

                var appointments = _appointmentsCacheService.Cache.Where(next => next.Typ == AppointmentType.Gruppe || next.IsNoteModelForGroups()).OrderBy(next => next.Bezeichnung);
                return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(appointments.Select(next =>
                    (AppointmentViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<AppointmentViewModel>(), next, null, null)));
            });
        }

        /// <summary>
        /// Returns the staff, inventory, external-service and event entries that share model's
        /// IDAppGruppe.
        /// </summary>
        public Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAppointmentsForGroupAsync(AppointmentModel model, bool refresh)
        {
            return Task.Run(async () =>
            {
                var response = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(model.Datum, refresh);
                if (response.HasError)
                {
                    return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(response.Error);
                }

                // This check runs after the load, so a load error still wins when the id is empty.
                // A null or empty id gives an empty success result instead of matching cached
                // entries whose id is blank too.
                if (string.IsNullOrEmpty(model.IDAppGruppe))
                {
                    _logger.LogDebug("Requested appointments for a group with empty IDAppGruppe, ignoring...");
                    return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(Enumerable.Empty<AppointmentViewModel>());
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", response.Data);

                // No date is compared here, so any cached entry with the same group id and one of
                // the four kinds is included.
                var appointments = _appointmentsCacheService.Cache.Where(next => next.IDAppGruppe == model.IDAppGruppe && (next.IsStaffModel() || next.IsInventoryModel() || next.IsExternalServiceModel() || next.IsEventModel()));
                return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(appointments.Select(next =>
                    (AppointmentViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<AppointmentViewModel>(), next, null, null)));
            });
        }
    }
}
