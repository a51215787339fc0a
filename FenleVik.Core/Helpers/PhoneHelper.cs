/*
 * Extracts dialing codes, and normalizes and length-checks phone numbers by keeping only their
 * digits.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FenleVik.Data;

namespace FenleVik.Core.Helpers
{
    public static class PhoneHelper
    {
        public static string ExtractCode(string content)
        {
            // Returns the first run of digits, so "+33 (FR)" gives "33"; a string with no digits
            // gives an empty string.
            return Regex.Match(content, @"\d+").Value;
        }

        public static string Format(string phoneCode, string phoneNumber)
        {
            StringBuilder sb = new StringBuilder(phoneCode);
            // Leading zeros are trimmed before non-digits are dropped, so code "33" with "06 12"
            // gives "33612", while " 06" keeps its zero.
            sb.Append(phoneNumber.TrimStart('0').ToCharArray().Where(Char.IsDigit).ToArray());
            return sb.ToString();
        }

        public static string Format(string phoneNumber)
        {
            return new string(phoneNumber.ToCharArray().Where(Char.IsDigit).ToArray());
        }

        public static bool IsValid(string phoneNumber)
        {
            string formattedPhoneNumber = Format(phoneNumber);
            // Accepts 4 to 16 digits inclusive.
            return formattedPhoneNumber.Length <= 16 && formattedPhoneNumber.Length >= 4;
        }

        public static bool IsValid(string phoneCode, string phoneNumber)
        {
            string formattedPhoneNumber = Format(phoneCode, phoneNumber);
            return formattedPhoneNumber.Length <= 16 && formattedPhoneNumber.Length >= 4;
        }

        public static bool IsValid(string phoneNumber, Country country)
        {
            // A leading zero is dropped only for a country named exactly France, before the
            // country's own minimum and maximum sizes are applied.
            if (phoneNumber.StartsWith("0") && "France".Equals(country.Name))
            {
                phoneNumber = phoneNumber.TrimStart('0');
            }
            string formattedPhoneNumber = Format(phoneNumber);
            return formattedPhoneNumber.Length <= country.PhoneNumberMaxSize && formattedPhoneNumber.Length >= country.PhoneNumberMinSize;
        }
    }
}
