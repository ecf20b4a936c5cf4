using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.Abstract
{
    internal interface IRequestProvider
    {
        /// <summary>
        /// Puts the bearer token on each request; null sends none.
        /// </summary>
        ITokenProvider TokenProvider { get; set; }

        Task<TResult> GetAsync<TResult>(string uri);
        Task PostAsync<TData>(string uri, TData data);
        Task<TResult> PostAsync<TResult, TData>(string uri, TData data);
        Task PutAsync<TData>(string uri, TData data);
    }
}
