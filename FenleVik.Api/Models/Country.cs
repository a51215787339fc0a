/*
 * Country data with its dialling code and the allowed length range for phone numbers, given as a
 * minimum and a maximum size.
 */
namespace FenleVik.Api.Models
{
    public class Country
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string PhoneCode { get; set; }
        public int PhoneNumberMinSize { get; set; }
        public int PhoneNumberMaxSize { get; set; }
    }
}
