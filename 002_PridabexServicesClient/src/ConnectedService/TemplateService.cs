using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class TemplateService : BaseService, ITemplate
    {
        public TemplateService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/template";
        }
    }
}
