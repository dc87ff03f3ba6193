// Stands in for Telerik's calendar appointment (Telerik UI for Xamarin, Telerik.XamarinForms.Input):
// the entry a RadCalendar shows.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class Appointment
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAllDay { get; set; }
        public Color Color { get; set; }
    }
}
