/*
 * A staff list item. After the base Prepare fills the shared fields, it keeps the LSTA value and
 * picks Name for note, absence or normal models. HasIcon follows the model's Gruppenchef flag.
 * Apply matches a filter against the name or the LSTA number.
 */
using System;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// The ViewModel of the staff list item.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StaffItemViewModel : DetailsItemViewModel, IFilterable
    {
        public override DetailType Type => DetailType.Staff;
        public int LSTA { get; private set; }

        public StaffItemViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            base.Prepare(parameter);

            LSTA = parameter.LSTA;
            PrepareNames(parameter);

            HasIcon = parameter.Gruppenchef;
        }

        public bool Apply(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            if (Name != null && Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // The LSTA number is also matched as text, so the filter "2" matches LSTA 12 and LSTA
            // 20.
            if (LSTA.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        private void PrepareNames(AppointmentsResponseModel.AppointmentModel parameter)
        {
            if (parameter.IsNoteModel())
            {
                // Note models show the employee notes text as the name.
                Name = parameter.GetNotesEmployee();
            }
            else if (parameter.IsAbsenceModel())
            {
                // For absences, anchors declared after WorkingHours in the enum use the staff
                // notes text and the rest use the plain name. This depends on the enum's member
                // order.
                Name = parameter.GetGroupingAnchor() > LstaGroupingAnchor.WorkingHours
                    ? parameter.GetNotesStaff()
                    : parameter.Bezeichnung;
            }
            else
            {
                Name = parameter.Bezeichnung;
            }
        }
    }
}
