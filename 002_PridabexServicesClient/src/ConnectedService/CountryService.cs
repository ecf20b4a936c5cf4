/*
 * Fetches the list of countries from org/v1/country with a single GET through the shared request
 * provider.
 */
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class CountryService : BaseService, ICountry
    {
        public CountryService(IRequestProvider req) : base(req)
        {
            BasePath = "org/v1/country";
        }

        public async Task<IList<Country>> GetAsync()
        {
            string uri = BuildUri("");
            // ConfigureAwait(false) lets the continuation run without going back to the caller's
            // synchronization context, as in the sibling services.
            return await RequestProvider.GetAsync<IList<Country>>(uri).ConfigureAwait(false);
        }
    }
}
