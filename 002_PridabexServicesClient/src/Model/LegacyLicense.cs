namespace Pridabex.Services.Client.Model
{
    /// <summary>
    /// Business details and licence code of an installation licensed before the cloud account.
    /// Also used to hand the registered workplace back to the main program.
    /// </summary>
    public class LegacyLicense
    {
        public LegacyLicense(string name, string businessID, string street, string city, string stateOrProvince, string postalCode, string phone, string licenseCode)
        {
            Name = name;
            BusinessID = businessID;
            Street = street;
            City = city;
            StateOrProvince = stateOrProvince;
            PostalCode = postalCode;
            Phone = phone;
            LicenseCode = licenseCode;
        }

        public string Name { get; }
        public string BusinessID { get; }
        public string Street { get; }
        public string City { get; }
        public string StateOrProvince { get; }
        public string PostalCode { get; }
        public string Phone { get; }
        public string LicenseCode { get; }
    }
}
