using Pridabex.Services.Client.ConnectedService.Abstract;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// Common part of the API clients: the request provider, the path of the service under the API
    /// address, and the token the requests carry, chosen with AsPerson or AsDevice.
    /// </summary>
    internal abstract class BaseService
    {
        protected BaseService(IRequestProvider req)
        {
            RequestProvider = req;
        }

        protected IRequestProvider RequestProvider { get; }

        protected string BasePath { get; set; }

        /// <summary>
        /// With BasePath "acc/v1/account", "/resendemail" gives
        /// "{API address}acc/v1/account/resendemail".
        /// </summary>
        protected string BuildUri(string suffix)
        {
            return GlobalSettings.Api_BaseAddress + BasePath + suffix;
        }

        internal virtual void UseTokenProvider(ITokenProvider provider)
        {
            RequestProvider.TokenProvider = provider;
        }
    }
}
