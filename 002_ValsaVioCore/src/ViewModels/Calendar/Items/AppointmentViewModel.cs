/*
 * Builds a calendar entry from one appointment model and lets a text filter match it. Prepare
 * stores the model and picks Title and Description by the appointment type. It then derives the
 * time-of-day range, the start and end instants and a color from the same model. Apply later
 * checks a filter against Title only. Date has no copy of its own and reads through Model, which
 * Prepare sets.
 */
using System;
using System.Drawing;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models;
using ValsaVio.Core.Models.API;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    /// <summary>
    /// ViewModel of an appointment / event.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AppointmentViewModel : ViewModelBase<AppointmentsResponseModel.AppointmentModel>, IFilterable
    {
        public AppointmentsResponseModel.AppointmentModel Model { get; protected set; }
        public string Title { get; protected set; }
        public string Description { get; protected set; }

        public DateTime Date => Model.Datum;
        public DateTime StartDate { get; protected set; }
        public DateTime EndDate { get; protected set; }
        public TimeSpan From { get; private set; }
        public TimeSpan To { get; private set; }

        public Color Color { get; protected set; }
        public bool IsRecurrence { get; protected set; }

        /// <summary>
        /// Basic default constructor.
        /// </summary>
        public AppointmentViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, deviceInfoAdapter)
        {
        }

        public override void Prepare(AppointmentsResponseModel.AppointmentModel parameter)
        {
            Model = parameter;

            switch (Model.Typ)
            {
                // Group entries use the name as title and join order number and project with " -
                // ", so 4711 and "Hall" give "4711 - Hall".
                case AppointmentType.Gruppe:
                    Title = parameter.Bezeichnung;
                    Description = $"{parameter.AuftrNr} - {parameter.PrjDescr}";
                    break;
                case AppointmentType.Note:
                    // The note title comes from a localized format string filled with the name and
                    // the project, and the note text becomes the description.
                    Title = string.Format(Resources["CalendarPageTitleNote"], parameter.Bezeichnung, parameter.PrjDescr);
                    Description = parameter.Notizen;
                    break;
                default:
                    // Any other type uses the absence title with notes when the model is an
                    // absence, and the plain title otherwise.
                    Title = parameter.IsAbsenceModel() ? parameter.GetAbsenceTitleWithNotes() : parameter.GetTitle();
                    Description = parameter.GetDescription();
                    break;
            }

            From = parameter.ZeitVon;
            To = parameter.ZeitBis;
            // Start and end add time-of-day offsets to the day, so a day at midnight plus 08:30
            // gives 08:30 on that day. An offset of 24 hours or more rolls into the next day.
            StartDate = parameter.Datum + parameter.ZeitVon;
            EndDate = parameter.Datum + parameter.ZeitBis;
            Color = parameter.GetTypeColor();

            IsRecurrence = parameter.IsRecurrence;
        }

        public bool Apply(string filter)
        {
            // A null or empty filter matches every entry.
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            // The match is a case-insensitive substring check on Title only, so Description is
            // never searched and a null Title never matches.
            if (Title != null && Title.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
