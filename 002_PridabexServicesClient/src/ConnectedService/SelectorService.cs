using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class SelectorService : BaseService, ISelector
    {
        public SelectorService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/selector";
        }
    }
}
