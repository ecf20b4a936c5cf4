/*
 * Queries order history under store/v1/orderhistory: the latest order, the latest N orders, or the
 * orders between two dates. Each query is one GET with its parameters packed into the path.
 */
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class OrderHistoryService : PersonBaseService, IOrderHistory
    {
        public OrderHistoryService(IRequestProvider req) : base(req)
        {
            BasePath = "store/v1/orderhistory";
        }

        public async Task<OrderHistory> GetLastAsync()
        {
            string uri = BuildUri("/last");
            return await RequestProvider.GetAsync<OrderHistory>(uri).ConfigureAwait(false);
        }

        public async Task<IList<OrderHistory>> GetLastAsync(int count)
        {
            // A count of 5 yields "/last/5". This shares the /last segment with the parameterless
            // overload, which returns one record rather than a list.
            string uri = BuildUri(string.Format("/last/{0}", count));
            return await RequestProvider.GetAsync<IList<OrderHistory>>(uri).ConfigureAwait(false);
        }

        public async Task<IList<OrderHistory>> GetAsync(DateTime from, DateTime to)
        {
            // Each date becomes eight digits in year, month, day order, so the time of day is
            // dropped and the range is sent as whole days.
            string uri = BuildUri(string.Format("/{0:yyyyMMdd}/{1:yyyyMMdd}", from, to));
            return await RequestProvider.GetAsync<IList<OrderHistory>>(uri).ConfigureAwait(false);
        }
    }
}
