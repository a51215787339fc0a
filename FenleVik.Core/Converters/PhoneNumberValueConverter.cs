/*
 * Turns a stored phone number into a spaced display string for bindings, and strips it back to
 * digits on the way back. Convert keeps an optional leading 33 country code (with optional + and
 * parentheses) and splits the national digits into pairs. ConvertBack drops every non-digit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MvvmCross.Platform.Converters;

namespace FenleVik.Core.Converters
{
    public class PhoneNumberValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                result = value.ToString();

                // Only the first match is used, so only the first unbroken run of digits after the
                // optional country code is formatted.
                Match matches = Regex.Match(result, @"(\(?\+?33\)?)?(\d+)");

                if (matches.Success)
                {
                    string countryCode = matches.Groups[1].Value;
                    string phoneCode = matches.Groups[2].Value;

                    StringBuilder stringBuilder = countryCode != string.Empty ? new StringBuilder(countryCode).Append(" ") : new StringBuilder(countryCode);
                    StringBuilder phone;

                    // A leading 0 keeps all digits in pairs, e.g. "0612345678" becomes "06 12 34
                    // 56 78"; otherwise the first digit stands alone, e.g. "+33612345678" becomes
                    // "+33 6 12 34 56 78".
                    if (phoneCode.StartsWith("0", StringComparison.CurrentCultureIgnoreCase))
                    {
                        phone = new StringBuilder(phoneCode);
                    }
                    else
                    {
                        phone = new StringBuilder(phoneCode.Substring(1));
                        stringBuilder.Append(phoneCode[0]);
                    }

                    stringBuilder.Append(" ");
                    // Spaces go in from the highest index down, so earlier inserts don't shift
                    // later positions: for 8 digits they land at 8, 6, 4 and 2, and Trim removes
                    // the trailing one.
                    var pairIndexes = Enumerable.Reverse(Enumerable.Range(0, (phone.Length / 2)));
                    foreach (var item in pairIndexes)
                    {
                        phone.Insert(2 * (item + 1), " ");
                    }

                    result = stringBuilder.Append(phone).ToString().Trim();
                }
            }

            return result;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Regex.Replace(value.ToString(), @"\D", string.Empty);
        }
    }
}
