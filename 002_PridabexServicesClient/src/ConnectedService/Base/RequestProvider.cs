/*
 * Every public method goes through SendAsync, and so do all of its four request shapes, GET, POST
 * with or without a typed reply, and PUT. SendAsync builds a new HttpClient for each call, lets
 * TokenProvider set the bearer header on it, sends the request and returns the raw reply body on
 * success. One settings object does both the serializing of data and the parsing of replies, so
 * the two sides always agree on date handling.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pridabex.API.Common.Account.PDO;
using Pridabex.API.Common.Organization.PDO;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// Sends the API requests as JSON with the bearer token of TokenProvider and turns failures
    /// into exceptions: no connection gives NetworkException, 401 ServiceAuthenticationException,
    /// 400 the exception named by the reply's "Error" field (else BadRequestException), and any
    /// other error status HttpRequestExceptionEx.
    /// </summary>
    internal class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// DateTimeZoneHandling.Utc turns DateTime values into UTC when they are written and when
        /// they are read, so dates leave and arrive as UTC.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc };

        public ITokenProvider TokenProvider { get; set; }

        public async Task<TResult> GetAsync<TResult>(string uri)
        {
            var body = await SendAsync(HttpMethod.Get, uri, null).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TResult>(body, _serializerSettings);
        }

        public Task PostAsync<TData>(string uri, TData data)
        {
            // The reply body is read but not returned, so the caller learns only success or
            // failure.
            return SendAsync(HttpMethod.Post, uri, JsonConvert.SerializeObject(data, _serializerSettings));
        }

        public async Task<TResult> PostAsync<TResult, TData>(string uri, TData data)
        {
            var body = await SendAsync(HttpMethod.Post, uri, JsonConvert.SerializeObject(data, _serializerSettings)).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TResult>(body, _serializerSettings);
        }

        public Task PutAsync<TData>(string uri, TData data)
        {
            return SendAsync(HttpMethod.Put, uri, JsonConvert.SerializeObject(data, _serializerSettings));
        }

        private async Task<string> SendAsync(HttpMethod method, string uri, string json)
        {
            using (var httpClient = new HttpClient())
            {
                // The token goes on this short-lived client, so the header lasts for this one
                // request only.
                if (TokenProvider != null)
                    await TokenProvider.ApplyToken(httpClient).ConfigureAwait(false);

                var request = new HttpRequestMessage(method, uri);
                // GetAsync passes null, so a GET carries no body and no content type.
                if (json != null)
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                try
                {
                    response = await httpClient.SendAsync(request).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is WebException || ex is TaskCanceledException)
                {
                    throw new NetworkException(ex.Message, ex);
                }

                // The body is read before the status is checked, so that the 400 branch can look
                // inside it.
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                    return body;

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new ServiceAuthenticationException();
                    case HttpStatusCode.BadRequest:
                        throw BadRequest(body);
                    default:
                        throw new HttpRequestExceptionEx(response.StatusCode);
                }
            }
        }

        private static Exception BadRequest(string body)
        {
            string error = null;
            try
            {
                // Takes the "Error" field of a JSON object reply. If that field is missing, error
                // stays null. If the body is not JSON, the parse error is swallowed. Either way
                // the default case gives a BadRequestException that carries the raw body.
                error = (string)JObject.Parse(body)["Error"];
            }
            catch (JsonReaderException) { }

            switch (error)
            {
                case "PasswordValidator": return new PasswordValidatorException(body);
                case "EmailExists": return new EmailExistsException(body);
                case "LegacyLicenseLinked": return new LegacyLicenseLinkedException(body);
                case "LegacyLicense": return new LegacyLicenseException(body);
                // Unlike the other cases, this exception gets no body.
                case "SmsCredit": return new SmsCreditException();
                default: return new BadRequestException(body);
            }
        }
    }
}
