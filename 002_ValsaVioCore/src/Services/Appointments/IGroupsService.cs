/*
 * Loads group appointments as AppointmentViewModel items, either all of them for a day or those
 * inside one group appointment model. Both calls accept refresh and wrap their results in
 * ApiClientResponse.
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
    public interface IGroupsService
    {
        Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAllGroupItemsAsync(DateTime day, bool refresh);
        Task<ApiClientResponse<IEnumerable<AppointmentViewModel>, string>> GetAppointmentsForGroupAsync(AppointmentsResponseModel.AppointmentModel model, bool refresh);
    }
}
