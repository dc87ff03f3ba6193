/*
 * Returns a day's construction sites as generic MvvmCross view models inside an ApiClientResponse;
 * refresh requests a reload.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IConstructionSitesService
    {
        Task<ApiClientResponse<IEnumerable<IMvxViewModel>, string>> GetCacheAsync(DateTime day, bool refresh);
    }
}
