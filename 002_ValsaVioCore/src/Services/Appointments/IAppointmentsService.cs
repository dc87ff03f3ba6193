/*
 * Loads a day's appointments as AppointmentViewModel items, either the current user's or those of
 * a named employee. The refresh flag asks for fresh data instead of earlier results.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IAppointmentsService
    {
        Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllMyAppointments(DateTime day, bool refresh);
        Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllAppointments(DateTime day, string employee, bool refresh);
    }
}
