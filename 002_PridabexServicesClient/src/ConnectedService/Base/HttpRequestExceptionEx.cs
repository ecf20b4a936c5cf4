using System.Net;
using System.Net.Http;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// The server answered with an error status that has no more specific exception.
    /// </summary>
    internal class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpRequestExceptionEx(HttpStatusCode statusCode) : base(statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
