using System.Configuration;

namespace Pridabex.Services.Client
{
    /// <summary>
    /// Addresses of the cloud API and of its sign-in server. They come from the appSettings
    /// "CloudApiAddress" and "CloudIdentityAddress" of the program's configuration file; without
    /// them both point at the stand-in server on this machine.
    /// </summary>
    public static class GlobalSettings
    {
        private const string LocalServer = "http://127.0.0.1:5080/";

        public static string Api_BaseAddress { get; } = ConfigurationManager.AppSettings["CloudApiAddress"] ?? LocalServer;

        public static string Identity_BaseAddress { get; } = ConfigurationManager.AppSettings["CloudIdentityAddress"] ?? Api_BaseAddress;

        public static string Token_Endpoint => Identity_BaseAddress + "connect/token";

        public static string Revocation_Endpoint => Identity_BaseAddress + "connect/revocation";

        public static string DeviceAuthorize_Endpoint => Identity_BaseAddress + "connect/deviceauthorization";
    }
}
