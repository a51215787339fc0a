/*
 * Checks PhoneHelper validation per country and its formatting, which strips separators and joins
 * a calling code to the remaining digits.
 */
using FenleVik.Core.Helpers;
using FenleVik.Data;
using Xunit;

namespace FenleVik.Tests.Core
{
    public class PhoneHelperTests
    {
        [Theory]
        [InlineData("France", "06 12 34 56 78", true)]
        [InlineData("France", "612345678", true)]
        [InlineData("France", "6123456", false)]
        [InlineData("Belgium", "0471234567", false)]
        [InlineData("Belgium", "471234567", true)]
        public void IsValid_ByCountry(string country, string number, bool valid)
        {
            // Only the country name and the number vary between rows, so a leading zero passes for
            // France but fails for Belgium.
            Assert.Equal(valid, PhoneHelper.IsValid(number, new Country(country, "XX", "+33", 9, 9)));
        }

        [Fact]
        public void Format_AddsCodeAndKeepsDigits()
        {
            // Dots, spaces and dashes are removed, and the leading zero of 06 is dropped once the
            // code is prefixed.
            Assert.Equal("+33612345678", PhoneHelper.Format("+33", "06.12 34-56 78"));
            Assert.Equal("33612345678", PhoneHelper.Format("+33 6 12 34 56 78"));
            Assert.False(PhoneHelper.IsValid("+33", "1234567890123456"));
        }
    }
}
