/*
 * Wraps the company endpoints under org/v1/company. One GET returns the whole list, and two POSTs
 * create a company. Each method hands the request to the shared request provider and reads the
 * reply back as a Company.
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
    internal class CompanyService : BaseService, ICompany
    {
        public CompanyService(IRequestProvider req) : base(req)
        {
            BasePath = "org/v1/company";
        }

        public async Task<IList<Company>> GetAsync()
        {
            string uri = BuildUri("");
            return await RequestProvider.GetAsync<IList<Company>>(uri).ConfigureAwait(false);
        }

        public async Task<Company> AddAsync(Company company)
        {
            string uri = BuildUri("");
            return await RequestProvider.PostAsync<Company, Company>(uri, company).ConfigureAwait(false);
        }

        public async Task<Company> AddRegisteredAsync(CompanyRegistered company)
        {
            // Registered companies are posted to their own sub-path, but the reply is still read
            // as a plain Company.
            string uri = BuildUri("/registered");
            return await RequestProvider.PostAsync<Company, CompanyRegistered>(uri, company).ConfigureAwait(false);
        }
    }
}
