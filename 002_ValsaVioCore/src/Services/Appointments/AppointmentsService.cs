/*
 * Turns cached appointments into AppointmentViewModel sequences. Both methods run on the thread
 * pool via Task.Run and first ensure the week holding day is loaded through the shared cache,
 * reloading it when refresh is true. A failed load is returned as the response error. Otherwise
 * the whole cache is filtered, by IsMyAppointment in one method and by Bezeichnung equal to
 * employee in the other.
 */
using System;
using Microsoft.Extensions.Logging;
using MvvmCross;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using System.Collections.Generic;
using System.Linq;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public class AppointmentsService : IAppointmentsService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<AppointmentsService> _logger;

        public AppointmentsService(IMvxViewModelLoader viewModelLoader, IAppointmentsCacheService appointmentsCacheService, ILogger<AppointmentsService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        public Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllMyAppointments(DateTime day,
            bool refresh)
        {
            return Task.Run(async () =>
            {
                var requestResult = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                if (requestResult.HasError)
                {
                    return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(requestResult.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", requestResult.Data);
                // The filter spans every week currently cached, not only the week of day, so weeks
                // loaded earlier are included too.
                var myAppointments = _appointmentsCacheService.Cache.Where(next => next.IsMyAppointment);
                // Select is deferred: view models are created when the caller enumerates the
                // result, and again on each enumeration, from whatever the cache holds at that
                // time.
                var result = myAppointments.Select(next => _viewModelLoader.LoadViewModel(new MvxViewModelRequest<AppointmentViewModel>(), next, null, null) as AppointmentViewModel);

                return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(result);
            });
        }

        public Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllAppointments(DateTime day, string employee, bool refresh)
        {
            return Task.Run(async () =>
            {
                var requestResult = await _appointmentsCacheService.GetWeeklyAppointmentsAsync(day, refresh);
                if (requestResult.HasError)
                {
                    return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(requestResult.Error);
                }

                _logger.LogDebug("Cache contains {0} appointment(s)", requestResult.Data);
                // Uses plain string equality, so the match is ordinal and case-sensitive; view
                // models are created lazily here as well, just as in GetAllMyAppointments.
                var result = _appointmentsCacheService.Cache.Where(next => next.Bezeichnung == employee).Select(next => _viewModelLoader.LoadViewModel(new MvxViewModelRequest<AppointmentViewModel>(), next, null, null) as AppointmentViewModel);

                return new ApiClientResponse<IEnumerable<AppointmentViewModel>, string>(result);
            });
        }
    }
}
