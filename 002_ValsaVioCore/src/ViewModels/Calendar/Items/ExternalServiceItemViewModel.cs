/*
 * An external service list item: after the base Prepare fills the shared fields, Name combines INR
 * with the appointment's name and no icon is shown.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the external service list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExternalServiceItemViewModel : DetailsItemViewModel
    {
        public override DetailType Type => DetailType.ExternalService;

        public ExternalServiceItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            base.Prepare(parameter);

            // INR and the name are joined by one space, so 42 and "Crane" give "42 Crane".
            Name = $"{parameter.INR} {parameter.Bezeichnung}";
            HasIcon = false;
        }
    }
}
