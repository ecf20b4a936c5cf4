/*
 * Fetches the marketing selector list, reading the response as a list of the element type T that
 * the caller chooses.
 */
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class SelectorService : BaseService, ISelector
    {
        public SelectorService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/selector";
        }

        public async Task<List<T>> GetAsync<T>()
        {
            string uri = BuildUri("");
            // Nothing here checks T, so the caller alone decides what the list holds.
            return await RequestProvider.GetAsync<List<T>>(uri).ConfigureAwait(false);
        }
    }
}
