using Pridabex.Services.Client.ConnectedService.Abstract;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// Services used before anyone signs in; they send the application's own token.
    /// </summary>
    internal abstract class ClientBaseService : BaseService
    {
        protected ClientBaseService(IRequestProvider req) : base(req)
        {
            RequestProvider.TokenProvider = new ClientTokenProvider();
        }

        internal override void UseTokenProvider(ITokenProvider provider)
        {
        }
    }
}
