/*
 * Returns one of four settable values of type T according to which DetailType the bound value
 * holds, so a binding can switch its result by detail kind. The mapping only goes one way, and
 * ConvertBack always returns null.
 */
using System;
using System.Globalization;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar.Details {
    [Preserve(AllMembers = true)]
    public class DetailsTemplatedConverter<T> : IValueConverter {
        public T Staff { get; set; }
        public T Inventory { get; set; }
        public T ExternalService { get; set; }
        public T Event { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value or any value that is not a DetailType falls through to default(T),
            // which is null when T is a reference type.
            if (value is DetailType type) {
                switch (type) {
                    case DetailType.Staff:
                        return Staff;
                    case DetailType.Inventory:
                        return Inventory;
                    case DetailType.ExternalService:
                        return ExternalService;
                    // Event details use the Event property.
                    case DetailType.Event:
                        return Event;
                    // An enum value outside the four handled cases also yields default(T).
                    default:
                        return default(T);
                }
            }

            return default(T);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
