/*
 * For one cached appointment, returns the event entries that share its Datum and either its
 * AuftrNr or its IDAppGruppe, each wrapped in an EventItemViewModel and ordered by appointment
 * time. Both methods only read the appointments cache service's Cache and never refresh it, so
 * they see what an earlier fetch left there. An appointment absent from the cache yields an empty
 * list, and no work is started on a background thread.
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
    public class EventsService : IEventsService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IAppointmentsCacheService _appointmentsCacheService;
        private readonly ILogger<EventsService> _logger;

        public EventsService(IMvxViewModelLoader viewModelLoader,
            IAppointmentsCacheService appointmentsCacheService,
            ILogger<EventsService> logger)
        {
            _viewModelLoader = viewModelLoader;
            _appointmentsCacheService = appointmentsCacheService;
            _logger = logger;
        }

        public Task<IList<EventItemViewModel>> GetEventsAsync(AppointmentsResponseModel.AppointmentModel appointment)
        {
            // Membership is checked first, so an unknown appointment is logged as an error and
            // answered with an already completed empty list.
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<EventItemViewModel>) new List<EventItemViewModel>(0));
            }

            return Task.Run<IList<EventItemViewModel>>(() =>
            {
                // Datum must match exactly, time included, and AuftrNr ties the events to the same
                // order.
                return _appointmentsCacheService.Cache
                    .Where(next => next.AuftrNr == appointment.AuftrNr
                                   && next.Datum == appointment.Datum
                                   && next.IsEventModel())
                    .OrderByAppointmentTime()
                    .Select(next => (EventItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<EventItemViewModel>(), next, null))
                    .ToList();
            });
        }

        public Task<IList<EventItemViewModel>> GetEventsForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment)
        {
            if (!_appointmentsCacheService.Cache.Contains(appointment))
            {
                _logger.LogError("This appointment is not in the cache");
                return Task.FromResult((IList<EventItemViewModel>) new List<EventItemViewModel>(0));
            }

            // Without this check, a null or empty group id would gather every event on that Datum
            // that also lacks a group id.
            if (string.IsNullOrEmpty(appointment.IDAppGruppe))
            {
                _logger.LogDebug("Requested events for a group with empty IDAppGruppe, ignoring...");
                return Task.FromResult((IList<EventItemViewModel>) new List<EventItemViewModel>(0));
            }

            return Task.Run<IList<EventItemViewModel>>(() =>
            {
                // Same filter as GetEventsAsync, but IDAppGruppe replaces AuftrNr, so events of
                // several orders in one group are combined.
                return _appointmentsCacheService.Cache
                    .Where(next => next.Datum == appointment.Datum
                                   && next.IDAppGruppe == appointment.IDAppGruppe
                                   && next.IsEventModel())
                    .OrderByAppointmentTime()
                    .Select(next => (EventItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<EventItemViewModel>(), next, null))
                    .ToList();
            });
        }
    }
}
