using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.Service;
using Pridabex.Services.Client.Service.Abstract;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// Services of the person's own account; they always send the person token (that of the
    /// signed-in person, unless the request provider was given one already).
    /// </summary>
    internal abstract class PersonBaseService : BaseService
    {
        protected PersonBaseService(IRequestProvider req) : base(req)
        {
            RequestProvider.TokenProvider = RequestProvider.TokenProvider ?? DependencyResolver.Instance.Resolve<IPersonAccountService>();
        }

        internal override void UseTokenProvider(ITokenProvider provider)
        {
        }
    }
}
