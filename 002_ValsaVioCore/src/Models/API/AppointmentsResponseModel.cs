/*
 * Extension methods turn appointment records read from JSON into display text, colors, category
 * checks and sort orders, and the nested response class maps each JSON field by name with
 * Newtonsoft attributes. The text methods combine project, address, time and note fields. The
 * color methods check the lock flag first, then the type or status fields, and take their colors
 * from AppointmentsPalette. Equals and GetHashCode compare records field by field, so two records
 * parsed from the same JSON are equal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MvvmCross;
using Newtonsoft.Json;
using ValsaVio.Core.Helpers;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public static class AppointmentModelExtensions
    {
        /// <summary>
        /// Placed between the parts by the JoinNonEmpty calls. GetTitle, GetAbsenceTitle,
        /// GetNotesFromTo and GetNotesGroup use fixed formats instead.
        /// </summary>
        private const string Separator = " / ";

        public static string GetTitle(this AppointmentsResponseModel.AppointmentModel that) //gets the title for appointment or title for note 
        {
            // Only a note with no AuftrNr drops the number. Every other record, including notes
            // that have one, reads "AuftrNr - PrjDescr", e.g. AuftrNr "12" and PrjDescr "P" give
            // "12 - P".
            if (that.IsNoteModel() && string.IsNullOrEmpty(that.AuftrNr))
                return that.PrjDescr;

            return $"{that.AuftrNr} - {that.PrjDescr}";
        }

        public static string GetAbsenceTitle(this AppointmentsResponseModel.AppointmentModel that) //gets the title for absence
        {
            // LSTA is an int, and interpolation turns a null LSTABez into empty text, so LSTA 3
            // with no LSTABez gives "3 - ".
            return $"{that.LSTA} - {that.LSTABez}";
        }

        public static string GetAbsenceTitleWithNotes(this AppointmentsResponseModel.AppointmentModel that) //gets the title for absence with notes
        {
            // The absence title is never empty, because its format always yields at least " - ".
            // It is passed before Notizen.
            return StringExtensions.JoinNonEmpty(Separator, new[] { that.GetAbsenceTitle(), that.Notizen });
        }

        public static string GetDescription(this AppointmentsResponseModel.AppointmentModel that) //gets the description for appointment 
        {
            // Picks the fullest address the fields allow. With street S, postcode P and town O it
            // returns "S, P O"; without a street, "P O"; with neither, PrjOrt alone, which may be
            // null.
            if (!string.IsNullOrEmpty(that.PrjStrasse))
            {
                return $"{that.PrjStrasse}, {that.PrjPLZ} {that.PrjOrt}";
            }

            else if (!string.IsNullOrEmpty(that.PrjPLZ))
            {
                return $"{that.PrjPLZ} {that.PrjOrt}";
            }
            return that.PrjOrt;
        }

        public static string GetDescriptionWithProjectNotes(this AppointmentsResponseModel.AppointmentModel that) //gets the description with project notes
        {
            // Always adds a line break, so a null Bezeichnung still leaves the description
            // followed by an empty second line.
            return that.GetDescription() + Environment.NewLine + that.Bezeichnung;
        }

        public static string GetNotesFromTo(this AppointmentsResponseModel.AppointmentModel that)
        {
            // The TimeSpan custom format needs the colon escaped, and hh is only the hours
            // component. A span from 08:30 to 12:00 with Notizen N gives "08:30 - 12:00 N", and
            // whole days in a span are not shown.
            return $"{that.ZeitVon.ToString(@"hh\:mm")} - {that.ZeitBis.ToString(@"hh\:mm")} {that.Notizen}";
        }

        // Employee / Project
        public static string GetNotesEmployee(this AppointmentsResponseModel.AppointmentModel that)
        {
            // Same parts as GetNotesConstructionSite in reverse order: Bezeichnung comes first
            // here, PrjDescr first there.
            return StringExtensions.JoinNonEmpty(Separator, new[] { that.Bezeichnung, that.PrjDescr });
        }

        // Project / Employee
        public static string GetNotesConstructionSite(this AppointmentsResponseModel.AppointmentModel that) //gets the notes of construction site 
        {
            return StringExtensions.JoinNonEmpty(Separator, new[] { that.PrjDescr, that.Bezeichnung });
        }

        public static string GetNotesStaff(this AppointmentsResponseModel.AppointmentModel that) //gets the notes of each staff
        {
            return StringExtensions.JoinNonEmpty(Separator, new[] { that.Bezeichnung, that.Notizen });
        }

        public static string GetNotesGroup(this AppointmentsResponseModel.AppointmentModel that) //gets the notes of each group
        {
            // A fixed " - " format, so unlike the JoinNonEmpty methods an empty part still leaves
            // the dash, e.g. " - P" when Bezeichnung is null.
            return $"{that.Bezeichnung} - {that.PrjDescr}";
        }

        public static IEnumerable<AppointmentsResponseModel.AppointmentModel> OrderByAppointmentTime(
            this IEnumerable<AppointmentsResponseModel.AppointmentModel> enumerable)
        {
            // Sorts by start time, with end time as tie-breaker, so 08:00–10:00 comes before
            // 08:00–12:00. LINQ ordering is stable, so records with equal times keep their input
            // order.
            return enumerable.OrderBy(next => next.ZeitVon).ThenBy(next => next.ZeitBis);
        }

        public static IEnumerable<AppointmentsResponseModel.AppointmentModel> ThenByAppointmentTime(
            this IOrderedEnumerable<AppointmentsResponseModel.AppointmentModel> enumerable)
        {
            // Appends start and end time as lower-priority keys to an ordering the caller has
            // already begun, so records equal on the earlier keys are then sorted by time.
            return enumerable.ThenBy(next => next.ZeitVon).ThenBy(next => next.ZeitBis);
        }

        public static Color GetTypeColor(this AppointmentsResponseModel.AppointmentModel model)
        {
            // Lock status wins over type: a locked record is LightGreen whatever its Typ, as in
            // GetStatusColor.
            if (model.IsLocked)
            {
                return AppointmentsPalette.LightGreen;
            }
            switch (model.Typ)
            {
                case AppointmentType.Gliederung:
                    return AppointmentsPalette.Red;

                case AppointmentType.GliederungVorgang:
                    return AppointmentsPalette.Violet;

                case AppointmentType.Projekt:
                    return AppointmentsPalette.Gray;

                case AppointmentType.Gruppe:
                    return AppointmentsPalette.LightBlue;

                case AppointmentType.GliederungMeilenstein:
                    return AppointmentsPalette.DarkGreen;

                case AppointmentType.Note:
                    return AppointmentsPalette.DarkOrange;

                case AppointmentType.None:
                    return AppointmentsPalette.DarkBlue;

                // Any Typ not named above gets Default, the all-zero color.
                default:
                    return AppointmentsPalette.Default;
            }
        }

        public static bool HasStatusText(this AppointmentsResponseModel.AppointmentModel model)
        {
            return !string.IsNullOrEmpty(model.StatusText);
        }

        public static Color GetStatusColor(this AppointmentsResponseModel.AppointmentModel model)
        {
            if (model.IsLocked)
            {
                return AppointmentsPalette.LightGreen;
            }
    
            // The status color is used only alongside status text. With no text the record is Gray
            // even if StatusColor is set.
            if (string.IsNullOrEmpty(model.StatusText))
            {
                return AppointmentsPalette.Gray;
            }

            // StatusColor is a decimal integer string, and non-numeric or out-of-range text gives
            // Gray. FromArgb(int) reads it as 0xAARRGGBB, so "-16776961" (0xFF0000FF) is opaque
            // blue, while "255" has alpha 0 and is fully transparent.
            if (!int.TryParse(model.StatusColor, out int color))
            {
                return AppointmentsPalette.Gray;
            }

            return Color.FromArgb(color);
        }

        public static bool IsStaffModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            // Gattung is compared as an exact, case-sensitive string, so null or "l" match none of
            // these checks.
            return model.Gattung == "L";
        }

        public static bool IsInventoryModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            return model.Gattung == "I";
        }

        public static bool IsExternalServiceModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            return model.Gattung == "F";
        }

        public static bool IsEventModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            // Counts both Gliederung and GliederungVorgang, the two types drawn Red and Violet.
            // GliederungMeilenstein does not count.
            return model.Typ == AppointmentType.Gliederung || model.Typ == AppointmentType.GliederungVorgang;
        }

        public static bool IsNoteModel(this AppointmentsResponseModel.AppointmentModel model) //check for the model type is note
        {
            return model.Typ == AppointmentType.Note;
        }

        public static bool IsAbsenceModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            return model.LSTAGruppe == 2; // Abwesenheit / Absence Timetype Group
        }
        
        public static bool IsConstructionSiteModel(this AppointmentsResponseModel.AppointmentModel model)
        {
            // Only the exact string "0" is excluded, so a null or empty AuftrNr counts here.
            return model.AuftrNr != "0";
        }

        public static bool IsNoteModelForGroups(this AppointmentsResponseModel.AppointmentModel model) //check for the note groups 
        {
            // Narrower than IsNoteModel: the note must also have a null or empty Gattung and an
            // AuftrNr of exactly "0".
            return model.Typ == AppointmentType.Note && string.IsNullOrEmpty(model.Gattung) && model.AuftrNr == "0";
        }

        public static LstaGroupingAnchor GetGroupingAnchor(this AppointmentsResponseModel.AppointmentModel model)
        {
            // Notes share the Note anchor whatever their LSTA. Other records cast LSTA to the
            // enum, and a value without a named member passes through as that number.
            return model.IsNoteModel() ? LstaGroupingAnchor.Note : (LstaGroupingAnchor)model.LSTA;
        }
    }

    /// <summary>
    /// Top-level response: a status code and message plus the appointment list. Appointments stays
    /// null when the JSON has no such key.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AppointmentsResponseModel
    {
        [JsonProperty("StatusCode")]
        public ApiStatusCode StatusCode { get; set; }

        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }

        [JsonProperty("Appointments")]
        public List<AppointmentModel> Appointments { get; set; }

        [Preserve(AllMembers = true)]
        public class AppointmentModel
        {
            [JsonProperty("IsMyAppointment")]
            public bool IsMyAppointment { get; set; }

            [JsonProperty("INR")]
            public string INR { get; set; }

            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("Gattung")]
            public string Gattung { get; set; }

            /// <summary>
            /// DateFormatConverter parses this with a day.month.four-digit-year pattern.
            /// </summary>
            [JsonProperty("Datum")]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime Datum { get; set; }

            [JsonProperty("ZeitVon")]
            public TimeSpan ZeitVon { get; set; }

            [JsonProperty("ZeitBis")]
            public TimeSpan ZeitBis { get; set; }

            [JsonProperty("AuftrNr")]
            public string AuftrNr { get; set; }

            [JsonProperty("PrjDescr")]
            public string PrjDescr { get; set; }

            [JsonProperty("PrjStrasse")]
            public string PrjStrasse { get; set; }

            [JsonProperty("PrjPLZ")]
            public string PrjPLZ { get; set; }

            [JsonProperty("PrjOrt")]
            public string PrjOrt { get; set; }

            [JsonProperty("Notizen")]
            public string Notizen { get; set; }

            [JsonProperty("Gruppenchef")]
            public bool Gruppenchef { get; set; }

            [JsonProperty("IsRecurrence")]
            public bool IsRecurrence { get; set; }

            [JsonProperty("Typ")]
            public AppointmentType Typ { get; set; }

            [JsonProperty("Fix")]
            public bool Fix { get; set; }

            /// <summary>
            /// Kept as text. GetStatusColor parses it as an integer ARGB value.
            /// </summary>
            [JsonProperty("StatusColor")]
            public string StatusColor { get; set; }

            [JsonProperty("StatusText")]
            public string StatusText { get; set; }

            /// <summary>
            /// For records that are not notes, LSTA also becomes the grouping anchor.
            /// </summary>
            [JsonProperty("LSTA")]
            public int LSTA { get; set; }

            [JsonProperty("LSTABez")]
            public string LSTABez { get; set; }

            [JsonProperty("LSTAGruppe")]
            public int LSTAGruppe { get; set; }

            /// <summary>
            /// NullValueHandling.Ignore skips a JSON null, leaving default(DateTime) instead of
            /// trying to store null in a non-nullable property.
            /// </summary>
            [JsonProperty("OrgDatumVon", NullValueHandling = NullValueHandling.Ignore)]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime OrgDatumVon { get; set; }

            [JsonProperty("OrgDatumBis", NullValueHandling = NullValueHandling.Ignore)]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime OrgDatumBis { get; set; }

            /// <summary>
            /// A JSON null leaves Menge at 0 for the same reason.
            /// </summary>
            [JsonProperty("Menge", NullValueHandling = NullValueHandling.Ignore)]
            public decimal Menge { get; set; }

            [JsonProperty("IDAppGruppe")]
            public string IDAppGruppe { get; set; }

            /// <summary>
            /// When true, both color methods return LightGreen before looking at anything else.
            /// </summary>
            [JsonProperty("Locked")]
            public bool IsLocked { get; set; }

            /// <summary>
            /// Compares every mapped property, so two records parsed from identical JSON are equal.
            /// Strings compare ordinally, and null equals null.
            /// </summary>
            public override bool Equals(object obj)
            {
                AppointmentModel objAsModel;
                // The as-cast yields null for null or any other type, which ends the check with
                // false.
                return (objAsModel = obj as AppointmentModel) != null
                    && IsMyAppointment == objAsModel.IsMyAppointment
                    && INR == objAsModel.INR
                    && Bezeichnung == objAsModel.Bezeichnung
                    && Gattung == objAsModel.Gattung
                    && Datum == objAsModel.Datum
                    && ZeitVon == objAsModel.ZeitVon
                    && ZeitBis == objAsModel.ZeitBis
                    && AuftrNr == objAsModel.AuftrNr
                    && PrjDescr == objAsModel.PrjDescr
                    && PrjStrasse == objAsModel.PrjStrasse
                    && PrjPLZ == objAsModel.PrjPLZ
                    && PrjOrt == objAsModel.PrjOrt
                    && Notizen == objAsModel.Notizen
                    && Gruppenchef == objAsModel.Gruppenchef
                    && IsRecurrence == objAsModel.IsRecurrence
                    && Typ == objAsModel.Typ
                    && Fix == objAsModel.Fix
                    && StatusColor == objAsModel.StatusColor
                    && StatusText == objAsModel.StatusText
                    && LSTA == objAsModel.LSTA
                    && LSTABez == objAsModel.LSTABez
                    && LSTAGruppe == objAsModel.LSTAGruppe
                    && Menge == objAsModel.Menge
                    && OrgDatumVon == objAsModel.OrgDatumVon
                    && OrgDatumBis == objAsModel.OrgDatumBis
                    && IDAppGruppe == objAsModel.IDAppGruppe
                    && IsLocked == objAsModel.IsLocked;
            }

            public override int GetHashCode()
            {
                // unchecked lets the multiply-and-add wrap around on overflow instead of throwing
                // in a checked build.
                unchecked
                {
                    var hash = 17;
                    hash = hash * 23 + IsMyAppointment.GetHashCode();
                    // Null strings are skipped rather than hashed. Equal records have nulls in the
                    // same places, so they still get the same hash.
                    if (INR != null) hash = hash * 23 + INR.GetHashCode();
                    if (Bezeichnung != null) hash = hash * 23 + Bezeichnung.GetHashCode();
                    if (Gattung != null) hash = hash * 23 + Gattung.GetHashCode();
                    if (AuftrNr != null) hash = hash * 23 + AuftrNr.GetHashCode();
                    if (PrjDescr != null) hash = hash * 23 + PrjDescr.GetHashCode();
                    if (PrjStrasse != null) hash = hash * 23 + PrjStrasse.GetHashCode();
                    if (PrjPLZ != null) hash = hash * 23 + PrjPLZ.GetHashCode();
                    if (PrjOrt != null) hash = hash * 23 + PrjOrt.GetHashCode();
                    if (Notizen != null) hash = hash * 23 + Notizen.GetHashCode();
                    if (StatusColor != null) hash = hash * 23 + StatusColor.GetHashCode();
                    if (StatusText != null) hash = hash * 23 + StatusText.GetHashCode();
                    if (LSTABez != null) hash = hash * 23 + LSTABez.GetHashCode();
                    if (IDAppGruppe != null) hash = hash * 23 + IDAppGruppe.GetHashCode();
                    hash = hash * 23 + Datum.GetHashCode();
                    hash = hash * 23 + ZeitVon.GetHashCode();
                    hash = hash * 23 + ZeitBis.GetHashCode();
                    hash = hash * 23 + Gruppenchef.GetHashCode();
                    hash = hash * 23 + IsRecurrence.GetHashCode();
                    hash = hash * 23 + Typ.GetHashCode();
                    hash = hash * 23 + Fix.GetHashCode();
                    hash = hash * 23 + LSTA.GetHashCode();
                    hash = hash * 23 + LSTAGruppe.GetHashCode();
                    hash = hash * 23 + Menge.GetHashCode();
                    hash = hash * 23 + OrgDatumVon.GetHashCode();
                    hash = hash * 23 + OrgDatumBis.GetHashCode();
                    hash = hash * 23 + IsLocked.GetHashCode();
                    return hash;
                }
            }
        }
    }
}
