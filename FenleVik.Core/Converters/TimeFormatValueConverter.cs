/*
 * Renders a DateTime as local "HHhmm" time, or a TimeSpan as days to seconds with a day letter
 * chosen by culture; null and other types give an empty string.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace FenleVik.Core.Converters
{
    public class TimeFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            if (value is DateTime)
                return ((DateTime)value).ToLocalTime().ToString(@"HH\hmm");

            if (value is TimeSpan)
            {
                var time = (TimeSpan)value;

                // Any culture name containing "fr" gets "j" for days, so 1 day 2 h 3 min 4 s
                // prints as "01j 02h 03m 04s"; other cultures get "01d 02h 03m 04s".
                if (culture.Name.Contains("fr"))
                    return time.ToString(@"dd\j\ hh\h\ mm\m\ ss\s");

                return time.ToString(@"dd\d\ hh\h\ mm\m\ ss\s");
            }
            return string.Empty;
        }
    }
}
