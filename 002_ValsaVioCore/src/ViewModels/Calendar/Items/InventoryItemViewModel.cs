/*
 * An inventory list item built from one appointment model. The base Prepare fills the shared
 * fields first. PrepareNames then chooses Name and Description, depending on whether the model is
 * a note. The recurrence flag is copied and no icon is shown. Apply matches a filter against Name
 * only.
 */
using System;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the inventory list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class InventoryItemViewModel : DetailsItemViewModel, IFilterable
    {
        public override DetailType Type => DetailType.Inventory;
        public bool IsRecurrence { get; protected set; }
        public string Description { get; protected set; }

        public InventoryItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            base.Prepare(parameter);

            // Setup extra properties
            PrepareNames(parameter);

            IsRecurrence = parameter.IsRecurrence;
            HasIcon = false;
        }

        public bool Apply(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            // The match is a case-insensitive substring check on Name alone, and a null Name never
            // matches.
            if (Name != null && Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prepares the extra elements for the title and description.
        /// </summary>
        /// <param name="parameter">ViewModel to parse.</param>
        private void PrepareNames(AppointmentsResponseModel.AppointmentModel parameter)
        {
            // Check for notes
            if (parameter.IsNoteModel())
            {
                // Set notes status
                Name = string.Format(Resources["InventoryPageTitleNote"], parameter.INR, parameter.GetNotesEmployee());
                // Note models use the note text as the description and return early, so the normal
                // naming below is skipped.
                Description = parameter.Notizen;
                return;
            }

            // Set normal status
            Name = $"{parameter.INR} {parameter.Bezeichnung}";
            // The normal Name above joins INR and the name with one space, so 7 and "Drill" give
            // "7 Drill".
            Description = parameter.GetDescription();
        }
    }
}
