using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    /// <summary>
    /// <see cref="IValueConverter"/> to convert an <see cref="IEnumerable{T}"/> to a <typeparamref name="T"/> object.
    /// </summary>
    /// <typeparam name="T">Type of the returned object.</typeparam>
    [Preserve(AllMembers = true)]
    public class EnumerableTemplatedConverter<T> : IValueConverter
    {
        /// <summary>
        /// Gets or sets the object that is used if the <see cref="IEnumerable{T}"/> is empty.
        /// </summary>
        public T Empty { get; set; }

        /// <summary>
        /// Gets or sets the object that is used if the <see cref="IEnumerable{T}"/> is not empty.
        /// </summary>
        public T NotEmpty { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Covariance lets sequences of reference types pass this cast. A List<int> or a
            // non-generic IEnumerable does not, so it falls through to Empty.
            var e = value as IEnumerable<object>;
            // Any() reads at most one element, so a lazy sequence is never fully enumerated here.
            return e != null && e.Any() ? NotEmpty : Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
