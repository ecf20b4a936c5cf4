/*
 * Client of the store order endpoints under "store/v1/order". The requests carry the person token
 * that PersonBaseService sets. It adds an order, reads one order by its number, and cancels one.
 */
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class OrderService : PersonBaseService, IOrder
    {
        public OrderService(IRequestProvider req) : base(req)
        {
            BasePath = "store/v1/order";
        }

        /// <summary>
        /// The reply carries the order number and, for an online payment, the payment page.
        /// </summary>
        public async Task<OrderInfo> AddAsync(Order order)
        {
            string uri = BuildUri("");
            return await RequestProvider.PostAsync<OrderInfo, Order>(uri, order).ConfigureAwait(false);
        }

        public async Task<OrderInfo> GetInfoAsync(string orderNumber)
        {
            // The order number is put into the path as given: "A17" gives "{API
            // address}store/v1/order/A17".
            string uri = BuildUri($"/{orderNumber}");
            return await RequestProvider.GetAsync<OrderInfo>(uri).ConfigureAwait(false);
        }

        public async Task CancelAsync(string orderNumber)
        {
            string uri = BuildUri($"/cancel/{orderNumber}");
            // The empty string is serialized to the JSON text "" as the body. Only success or
            // failure comes back.
            await RequestProvider.PostAsync(uri, string.Empty).ConfigureAwait(false);
        }
    }
}
