/*
 * Reads the single corporation record from org/v1/corporation through the shared request provider.
 */
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class CorporationService : BaseService, ICorporation
    {
        public CorporationService(IRequestProvider req) : base(req)
        {
            BasePath = "org/v1/corporation";
        }

        /// <summary>
        /// The sibling services return lists, but this GET yields one Corporation object, so the
        /// endpoint is treated as a single record.
        /// </summary>
        public async Task<Corporation> GetAsync()
        {
            string uri = BuildUri("");
            return await RequestProvider.GetAsync<Corporation>(uri).ConfigureAwait(false);
        }
    }
}
