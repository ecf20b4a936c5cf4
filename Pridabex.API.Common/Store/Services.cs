/*
 * Declares the asynchronous store contracts: listing taxed products either by company id or by
 * country and postal code, adding, querying or cancelling an order by its order number, and
 * reading order history between two dates.
 */
using Pridabex.API.Common.Store.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.API.Common.Store.Services
{
    public interface ICatalog
    {
        Task<IList<ProductTax>> GetProductsAsync(Guid companyId);
        Task<IList<ProductTax>> GetProductsAsync(string countryCode, string postalCode);
    }

    public interface IOrder
    {
        Task<OrderInfo> AddAsync(Order order);
        Task<OrderInfo> GetInfoAsync(string orderNumber);
        Task CancelAsync(string orderNumber);
    }

    public interface IOrderHistory
    {
        Task<IList<OrderHistory>> GetAsync(DateTime from, DateTime to);
    }
}
