using System;
using MvvmCross;

namespace ValsaVio.Core.ViewModels.Calendar
{
    /// <summary>
    /// Extension methods for (one of the various) ViewModels.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Returns a DateTime of today.
        /// </summary>
        /// <returns>DateTime to show.</returns>
        public static DateTime GetDefaultDate(this ViewModelBase viewModel)
        {
            // Return today
            return DateTime.Now.Date;
        }
    }
}
