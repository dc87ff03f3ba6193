// Stands in for Telerik's calendar style classes (Telerik UI for Xamarin,
// Telerik.XamarinForms.Input): they hold the looks the pages set; nothing is drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class CalendarCellStyle
    {
        public FontAttributes FontAttributes { get; set; }
    }

    public class DayViewStyle
    {
        public Color AllDayAppointmentBackgroundColor { get; set; }
        public Color AllDayAppointmentTextColor { get; set; }
        public double AllDayAppointmentFontSize { get; set; }
        public Color TimelineLabelsTextColor { get; set; }
        public double TimelineLabelsFontSize { get; set; }
        public double AppointmentFontSize { get; set; }
        public double AppointmentDetailsFontSize { get; set; }
    }

    public class MultiDayViewStyle : DayViewStyle
    {
        public Color CurrentTimeIndicatorColor { get; set; }
        public double CurrentTimeIndicatorRadius { get; set; }
        public double CurrentTimeIndicatorWidth { get; set; }
    }

    public class CalendarAppointmentsStyle
    {
        public AppointmentDisplayMode DisplayMode { get; set; }
        public AppointmentShapeType ShapeType { get; set; }
        public HorizontalLocation ShapesHorizontalLocation { get; set; }
        public VerticalLocation ShapesVerticalLocation { get; set; }
        public Size ShapeSize { get; set; }
    }

    public enum AppointmentDisplayMode
    {
        TextWithBackground,
        Fill,
        Line
    }

    public enum AppointmentShapeType
    {
        Ellipse
    }

    /// <summary>
    /// Only Left exists in this stub; Telerik's HorizontalLocation also has Right.
    /// </summary>
    public enum HorizontalLocation
    {
        Left
    }

    public enum VerticalLocation
    {
        Top
    }
}
