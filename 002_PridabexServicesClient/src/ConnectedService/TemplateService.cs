/*
 * Fetches the marketing templates, reading the response as a list of the element type T that the
 * caller chooses.
 */
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class TemplateService : BaseService, ITemplate
    {
        public TemplateService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/template";
        }

        public async Task<List<T>> GetAsync<T>()
        {
            string uri = BuildUri("");
            // This request has the same shape as the selector service's and differs only in
            // BasePath.
            return await RequestProvider.GetAsync<List<T>>(uri).ConfigureAwait(false);
        }
    }
}
