/*
 * Renders a DateTime as local clock time, or a TimeSpan as hours through milliseconds; null and
 * other types give an empty string.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace FenleVik.Core.Converters
{
    public class TimeFormatMillisecondValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            if (value is DateTime)
                return ((DateTime)value).ToLocalTime().ToString(@"HH\hmm");

            if (value is TimeSpan)
                return ((TimeSpan)value).ToString(@"hh\h\ mm\m\ ss\s\ fff\m\s");

            return string.Empty;
        }
    }
}
