/*
 * For one cached appointment, collects the external-service entries that share its Datum and
 * either its AuftrNr or its IDAppGruppe, as ExternalServiceItemViewModel objects sorted by
 * appointment time. It follows the same steps as EventsService, selecting with
 * IsExternalServiceModel instead of IsEventModel. The cache is only read, never reloaded, so
 * results reflect whatever Cache held when the query runs.
 */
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
    public class ExternalServicesService : IExternalServicesService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        /// <summary>
        /// Shared source of entries. This class never triggers a fetch, so Cache must already hold
        /// the day being asked for.
        /// </summary>
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<ExternalServicesService> _logger;

        public ExternalServicesService(IMvxViewModelLoader viewModelLoader,
            IAppointmentsCacheService appointmentsCacheService,
            ILogger<ExternalServicesService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        public Task<IList<ExternalServiceItemViewModel>> GetExternalServicesAsync(AppointmentsResponseModel.AppointmentModel appointment)
        {
            // An appointment missing from Cache is logged as an error and answered with an already
            // completed empty list, with no background work.
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<ExternalServiceItemViewModel>) new List<ExternalServiceItemViewModel>(0));
            }

            return Task.Run<IList<ExternalServiceItemViewModel>>(() =>
            {
                // Datum is compared exactly, time included, so an entry on the same day at another
                // time is left out.
                return _appointmentsCacheService.Cache
                    .Where(next => next.AuftrNr == appointment.AuftrNr
                                   && next.Datum == appointment.Datum
                                   && next.IsExternalServiceModel())
                    .OrderByAppointmentTime()
                    .Select(next => (ExternalServiceItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<ExternalServiceItemViewModel>(), next, null))
                    .ToList();
            });
        }

        public Task<IList<ExternalServiceItemViewModel>> GetExternalServicesForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<ExternalServiceItemViewModel>) new List<ExternalServiceItemViewModel>(0));
            }

            // A null or empty group id is rejected, since it would otherwise pull in every
            // ungrouped external service on that Datum.
            if (string.IsNullOrEmpty(appointment.IDAppGruppe))
            {
                _logger.LogDebug("Requested external services for a group with empty IDAppGruppe, ignoring...");
                return Task.FromResult((IList<ExternalServiceItemViewModel>) new List<ExternalServiceItemViewModel>(0));
            }

            return Task.Run<IList<ExternalServiceItemViewModel>>(() =>
            {
                // Matching on IDAppGruppe instead of AuftrNr lets one group combine external
                // services from several orders.
                return _appointmentsCacheService.Cache
                    .Where(next => next.Datum == appointment.Datum
                                   && next.IDAppGruppe == appointment.IDAppGruppe
                                   && next.IsExternalServiceModel())
                    .OrderByAppointmentTime()
                    .Select(next => (ExternalServiceItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<ExternalServiceItemViewModel>(), next, null))
                    .ToList();
            });
        }
    }
}
