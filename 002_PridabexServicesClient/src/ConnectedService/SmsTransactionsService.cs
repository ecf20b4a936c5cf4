/*
 * Lists SMS transactions in a date range, with both dates written into the request path.
 */
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class SmsTransactionsService : BaseService, ISmsTransactions
    {
        public SmsTransactionsService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/smstransactions";
        }

        /// <summary>
        /// Neither date is checked or ordered here. The format keeps only year, month and day, so
        /// any time of day never reaches the server.
        /// </summary>
        public async Task<IList<SmsTransaction>> GetTransactionsAsync(DateTime from, DateTime to)
        {
            // Dates only, as in the order history: "/20240101/20240131".
            string uri = BuildUri(string.Format("/{0:yyyyMMdd}/{1:yyyyMMdd}", from, to));
            return await RequestProvider.GetAsync<IList<SmsTransaction>>(uri).ConfigureAwait(false);
        }
    }
}
