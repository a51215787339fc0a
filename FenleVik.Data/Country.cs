namespace FenleVik.Data
{
    public class Country
    {
        public Country()
        {
        }

        public Country(string name, string code, string phoneCode, int phoneNumberMinSize, int phoneNumberMaxSize)
        {
            Name = name;
            Code = code;
            PhoneCode = phoneCode;
            PhoneNumberMinSize = phoneNumberMinSize;
            PhoneNumberMaxSize = phoneNumberMaxSize;
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public string PhoneCode { get; set; }

        public int PhoneNumberMinSize { get; set; }

        public int PhoneNumberMaxSize { get; set; }
    }
}
