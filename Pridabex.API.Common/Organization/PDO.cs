using System;

namespace Pridabex.API.Common.Organization.PDO
{
    /// <summary>
    /// The legacy licence is already linked to another company.
    /// </summary>
    public class LegacyLicenseLinkedException : Exception
    {
        public LegacyLicenseLinkedException() { }
        public LegacyLicenseLinkedException(string msg) : base(msg) { }
    }

    /// <summary>
    /// The legacy licence was not accepted.
    /// </summary>
    public class LegacyLicenseException : Exception
    {
        public LegacyLicenseException() { }
        public LegacyLicenseException(string msg) : base(msg) { }
    }
}
