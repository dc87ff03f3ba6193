/*
 * Converts a Forms text alignment into Android gravity flags, one axis per method, so the
 * horizontal and vertical results cover different axes and can be combined.
 */
using Android.Views;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.Droid.Helpers
{
    /// <summary>
    /// Start and End follow the layout direction, as Forms' TextAlignment does.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class TextAlignmentExtensions
    {
        public static GravityFlags ToHorizontalGravityFlags(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case TextAlignment.End:
                    return GravityFlags.End;
                // Start and any value not listed fall back to Start.
                default:
                    return GravityFlags.Start;
            }
        }

        public static GravityFlags ToVerticalGravityFlags(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.CenterVertical;
                case TextAlignment.End:
                    // On the vertical axis, End means the bottom edge: Bottom is absolute, unlike
                    // the relative Start and End used horizontally.
                    return GravityFlags.Bottom;
                default:
                    // Start and any value not listed put the text at the top.
                    return GravityFlags.Top;
            }
        }
    }
}
