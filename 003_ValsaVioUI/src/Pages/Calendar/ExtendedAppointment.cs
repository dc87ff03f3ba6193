/*
 * Wraps appointment and inventory item view models as Telerik calendar appointments, copying
 * title, description, dates and colour into the calendar fields while keeping the source view
 * model reachable through ViewModel. Outside code builds instances through the two Create
 * factories, since the constructor is protected.
 */
using Telerik.XamarinForms.Input;
using MvvmCross;
using MvvmCross.ViewModels;
using Xamarin.Forms.Xaml;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar
{
    /// <summary>
    /// Calendar appointment that keeps the view model it was created from
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public class ExtendedAppointment<TViewModel> : Appointment where TViewModel : IMvxViewModel<AppointmentModel>
    {
        /// <summary>
        /// Set once in the constructor, so each calendar item leads back to the view model it was
        /// built from.
        /// </summary>
        public TViewModel ViewModel { get; }

        protected ExtendedAppointment(TViewModel vm)
        {
            ViewModel = vm;
        }

        public static ExtendedAppointment<AppointmentViewModel> Create(AppointmentViewModel vm)
        {
            // Recurring appointments get a "↻ " title prefix, so "Standup" becomes "↻ Standup";
            // other fields copy straight across.
            ExtendedAppointment<AppointmentViewModel> calendarApp = new ExtendedAppointment<AppointmentViewModel>(vm)
            {
                Title = vm.IsRecurrence ? "↻ " + vm.Title : vm.Title,
                Detail = vm.Description,
                StartDate = vm.StartDate,
                EndDate = vm.EndDate,
            };

            calendarApp.Color = vm.Color;

            return calendarApp;
        }

        public static ExtendedAppointment<InventoryItemViewModel> Create(InventoryItemViewModel vm)
        {
            // Same mapping as for appointments, except the title comes from Name and the colour
            // from StatusColor.
            ExtendedAppointment<InventoryItemViewModel> calendarApp = new ExtendedAppointment<InventoryItemViewModel>(vm)
            {
                Title = vm.IsRecurrence ? "↻ " + vm.Name : vm.Name,
                Detail = vm.Description,
                StartDate = vm.StartDate,
                EndDate = vm.EndDate
            };

            calendarApp.Color = vm.StatusColor;

            return calendarApp;
        }
    }
}
