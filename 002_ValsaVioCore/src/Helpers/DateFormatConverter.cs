/*
 * Supplies an IsoDateTimeConverter whose date format string comes from the constructor argument.
 */
using System;
using MvvmCross;
using Newtonsoft.Json.Converters;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(String format)
        {
            DateTimeFormat = format;
        }
    }
}
