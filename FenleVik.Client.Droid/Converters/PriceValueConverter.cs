/*
 * Binding converter that inserts a price into a localized template whose key is passed as the
 * binding parameter.
 */
using System;
using System.Globalization;
using FenleVik.Client.Droid.Helpers;
using MvvmCross.Platform.Converters;

namespace FenleVik.Client.Droid.Converters
{
    public class PriceValueConverter : MvxValueConverter<double, string>
    {
        protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter as string;
            // Without a template key there is nothing to format into, so the binding shows an
            // empty string.
            if (string.IsNullOrEmpty(format))
                return string.Empty;

            // The price is rounded to two decimals first, so 3.5 becomes 3.50.
            return string.Format(AppStrings.Get(format), value.ToString("0.00"));
        }
    }
}
