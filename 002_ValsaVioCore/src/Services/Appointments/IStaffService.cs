/*
 * Supplies staff view models for one appointment, a group, a construction site, or a whole day's
 * cache.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IStaffService
    {
        Task<IList<StaffItemViewModel>> GetStaffDataAsync(AppointmentsResponseModel.AppointmentModel appointment);

        Task<ApiClientResponse<IEnumerable<IMvxViewModel>, string>> GetStaffCacheAsync(DateTime day, bool refresh);

        /// <summary>
        /// Construction-site staff comes back as generic IMvxViewModel items rather than
        /// StaffItemViewModel, so callers must not assume that type.
        /// </summary>
        Task<IList<IMvxViewModel>> GetStaffDataForConstructionSiteAsync(AppointmentsResponseModel.AppointmentModel appointment);
        Task<IList<StaffItemViewModel>> GetStaffDataForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment);
    }
}
