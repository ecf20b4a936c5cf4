using System;
using Pridabex.API.Common.Organization.DTO;

namespace Pridabex.Services.Client.Model
{
    /// <summary>
    /// The activated device; it has a licence once the server has applied a licence code to it.
    /// </summary>
    public class DeviceAccount
    {
        public DeviceAccount(Device device)
        {
            DeviceId = device?.Id ?? Guid.Empty;
            LicenseCode = device?.LicenseCode;
        }

        public Guid DeviceId { get; }
        public string LicenseCode { get; }
        public bool HasLicense => !string.IsNullOrEmpty(LicenseCode);
    }
}
