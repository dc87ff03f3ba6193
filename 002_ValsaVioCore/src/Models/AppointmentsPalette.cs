/*
 * Fixed appointment colors that the GetTypeColor and GetStatusColor extensions pick from.
 */
using System.Drawing;

namespace ValsaVio.Core.Models
{
    public static class AppointmentsPalette
    {
        #region Event

        /// <summary>
        /// FromArgb(alpha, red, green, blue): every named color shares alpha 176 of 255, so they
        /// are drawn partly see-through.
        /// </summary>
        public static readonly Color Red = Color.FromArgb(176, 255, 64, 64);
        public static readonly Color Violet = Color.FromArgb(176, 192, 96, 255);
        public static readonly Color Gray = Color.FromArgb(176, 148, 148, 148);
        public static readonly Color LightBlue = Color.FromArgb(176, 64, 144, 255);
        public static readonly Color LightGreen = Color.FromArgb(176, 175, 223, 158);
        public static readonly Color DarkGreen = Color.FromArgb(176, 44, 120, 115);
        public static readonly Color DarkOrange = Color.FromArgb(176, 240, 109, 0);
        public static readonly Color DarkBlue = Color.FromArgb(176, 55, 94, 151);

        /// <summary>
        /// default(Color), whose ARGB value is all zero. Returned for types the switch does not
        /// name.
        /// </summary>
        public static readonly Color Default = default(Color);

        #endregion Event
    }
}
