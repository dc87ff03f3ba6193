/*
 * Exposes cached appointment models. GetWeeklyAppointmentsAsync takes a date and an invalidate
 * flag and answers with an int, and FlushCacheAsync flushes the cache.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IAppointmentsCacheService
    {
        IEnumerable<AppointmentsResponseModel.AppointmentModel> Cache { get; }

        Task<ApiClientResponse<int, string>> GetWeeklyAppointmentsAsync(DateTime date, bool invalidate);

        Task FlushCacheAsync();
    }
}
