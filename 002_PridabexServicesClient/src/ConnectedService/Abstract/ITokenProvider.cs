using System.Net.Http;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.Abstract
{
    internal interface ITokenProvider
    {
        bool IsAuthenticated { get; }
        /// <summary>
        /// Sets the bearer header, refreshing the token first when it has expired.
        /// </summary>
        Task ApplyToken(HttpClient httpclient);
    }
}
