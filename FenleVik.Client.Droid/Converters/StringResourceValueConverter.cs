/*
 * Binding converter that formats any bound value into a localized template whose key is given by
 * the binding parameter.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;
using FenleVik.Client.Droid.Helpers;

namespace FenleVik.Client.Droid.Converters
{
    public class StringResourceValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter as string;
            // An empty or non-string parameter yields an empty string, whatever the value is.
            if (string.IsNullOrEmpty(format))
                return string.Empty;

            return string.Format(AppStrings.Get(format), value);
        }
    }
}
