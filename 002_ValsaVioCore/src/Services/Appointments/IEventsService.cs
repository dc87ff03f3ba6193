/*
 * Builds event item view models for one appointment model, with a separate call for appointments
 * treated as groups. Both calls return lists asynchronously.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IEventsService
    {
        Task<IList<EventItemViewModel>> GetEventsAsync(AppointmentsResponseModel.AppointmentModel appointment);
        Task<IList<EventItemViewModel>> GetEventsForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment);
    }
}
