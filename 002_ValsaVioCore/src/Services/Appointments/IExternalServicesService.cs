/*
 * Builds external service item view models for an appointment model, with a second call for group
 * appointments. Unlike the day-based services, neither call takes a date or a refresh flag.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.Appointments
{
    [Preserve(AllMembers = true)]
    public interface IExternalServicesService
    {
        Task<IList<ExternalServiceItemViewModel>> GetExternalServicesAsync(AppointmentsResponseModel.AppointmentModel appointment);
        Task<IList<ExternalServiceItemViewModel>> GetExternalServicesForGroupAsync(AppointmentsResponseModel.AppointmentModel appointment);
    }
}
