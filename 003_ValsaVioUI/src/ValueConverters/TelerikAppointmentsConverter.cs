/*
 * Wraps each appointment view model or inventory item view model of a bound collection in an
 * ExtendedAppointment and returns a new list. Null passes through as null, and any other type
 * throws.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Pages.Calendar;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class TelerikAppointmentsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<AppointmentViewModel> appointments)
            {
                // ToList copies the wrapped items when the conversion runs, so later changes to
                // the source collection show only after the binding converts again.
                return appointments.Select(next => ExtendedAppointment<AppointmentViewModel>.Create(next)).ToList();
            }

            if (value is IEnumerable<InventoryItemViewModel> inventoryItems)
            {
                return inventoryItems.Select(next => ExtendedAppointment<InventoryItemViewModel>.Create(next)).ToList();
            }

            // Null matches neither pattern above, so it is handled here, before the throw below.
            if (value == null)
            {
                return null;
            }

            // Any other non-null value, such as a list of plain objects, raises ArgumentException
            // naming its runtime type.
            throw new ArgumentException($"Type {value.GetType()} is not supported");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
