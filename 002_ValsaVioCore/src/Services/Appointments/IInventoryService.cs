/*
 * Supplies inventory item view models for a single appointment, a construction site, a group, or
 * all appointments of a day.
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
    public interface IInventoryService
    {
        Task<IList<InventoryItemViewModel>> GetInventoryDataAsync(AppointmentsResponseModel.AppointmentModel appointment);
        /// <summary>
        /// Only the day-wide call takes a refresh flag and wraps its result in ApiClientResponse;
        /// the other calls return plain lists.
        /// </summary>
        Task<ApiClientResponse<IEnumerable<InventoryItemViewModel>, string>> GetAllInventoryDataAsync(DateTime day, bool refresh);
        Task<IList<InventoryItemViewModel>> GetInventoryDataForConstructionSiteAsync(AppointmentsResponseModel.AppointmentModel appointment);
        Task<IList<InventoryItemViewModel>> GetInventoryDataForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment);
    }
}
