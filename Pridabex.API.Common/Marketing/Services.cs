using Pridabex.API.Common.Marketing.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.API.Common.Marketing.Services
{
    public interface ISms
    {
        Task<decimal> GetBalanceAsync();
        /// <summary>
        /// Sends one SMS, charged to the account's SMS credit.
        /// </summary>
        Task SendAsync(SmsMessage message);
    }

    public interface ISmsTransactions
    {
        Task<IList<SmsTransaction>> GetTransactionsAsync(DateTime from, DateTime to);
    }

    public interface ITemplate
    {
        /// <summary>
        /// The cloud's campaign templates, as the caller's template type (identifier, name,
        /// description, medium and text).
        /// </summary>
        Task<List<T>> GetAsync<T>();
    }

    public interface ISelector
    {
        /// <summary>
        /// The cloud's client selectors, as the caller's selector type (identifier, text, and SQL
        /// with its parameters).
        /// </summary>
        Task<List<T>> GetAsync<T>();
    }
}
