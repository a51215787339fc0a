/*
 * Formats a bound value with a composite format string given as the binding parameter, e.g. "{0}
 * min" with 5 gives "5 min".
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace FenleVik.Core.Converters
{
    public class StringFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return string.Empty;

            var format = parameter as string;
            // Without a format the value is returned as is, not as a string.
            return string.IsNullOrEmpty(format) ? value : string.Format(format, value);
        }
    }
}
