/*
 * Turns one appointment model into a header for the construction site list. It chooses a notes
 * header or a site list header, depending on whether the model is a note.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// ViewModel of the grouping by construction site / notes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ConstructionSiteGroupViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>
    {
        public bool IsNote { get; private set; }
        public string Title { get; private set; }

        public ConstructionSiteGroupViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            IsNote = parameter.IsNoteModel();
            // Both titles come from localized resources, so the header text uses nothing from the
            // model except its note flag.
            Title = IsNote ? Resources["StaffPageLabelNotes"] : Resources["ConstructionSitesPageLabelListHeader"];
        }
    }
}
