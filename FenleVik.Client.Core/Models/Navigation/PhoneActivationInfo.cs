/*
 * Immutable country and phone number, used as a navigation parameter; ToString builds a readable
 * form from the property names, such as "Country: …, PhoneNumber: …".
 */
using FenleVik.Data;

namespace FenleVik.Client.Core.Models.Navigation
{
    public class PhoneActivationInfo
    {
        public PhoneActivationInfo(Country country, string phoneNumber)
        {
            Country = country;
            PhoneNumber = phoneNumber;
        }

        public Country Country { get; }
        public string PhoneNumber { get; }

        public override string ToString()
        {
            return $"{nameof(Country)}: {Country}, {nameof(PhoneNumber)}: {PhoneNumber}";
        }
    }
}
