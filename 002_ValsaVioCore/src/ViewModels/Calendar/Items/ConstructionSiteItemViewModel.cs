/*
 * A construction site list item built from one appointment model. The base Prepare fills the
 * shared fields first. This Prepare then sets the order number and the project text, using notes
 * text for note models. Apply matches a filter against those two fields.
 */
using System;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the construction site list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ConstructionSiteItemViewModel : DetailsItemViewModel, IFilterable
    {
        public string OrderNumber { get; protected set; }
        public string Project { get; protected set; }

        public override DetailType Type => DetailType.ConstructionSite;

        public ConstructionSiteItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // The base must run first, because Note, which the base sets, is overwritten just
            // below.
            base.Prepare(parameter);

            var showNotes = parameter.IsNoteModel();
            OrderNumber = parameter.AuftrNr;
            Project = showNotes ? parameter.GetNotesConstructionSite() : parameter.PrjDescr;
            // Non-note items clear Note to an empty string, replacing the notes text the base
            // copied.
            Note = showNotes ? parameter.Notizen : string.Empty;
        }

        public bool Apply(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            // The order number is checked first and then the project, each as a case-insensitive
            // substring. A null field is skipped rather than failing.
            if (OrderNumber != null && OrderNumber.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (Project != null && Project.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
