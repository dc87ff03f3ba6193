/*
 * An event list item: it relies on the base Prepare for the shared fields, then uses the
 * appointment's name as Name and shows no icon.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the event list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EventItemViewModel : DetailsItemViewModel
    {
        public override DetailType Type => DetailType.Event;

        public EventItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            base.Prepare(parameter);

            Name = parameter.Bezeichnung;
            HasIcon = false;
        }
    }
}
