/*
 * Fetches a token for the application itself through the OAuth client-credentials flow against
 * GlobalSettings.Token_Endpoint. It keeps the token and its expiry time in two fields, so later
 * ApplyToken calls on the same instance reuse it until it expires. Each call sets the bearer
 * header on the given client, whether the token was just fetched or kept from before. A failed
 * fetch throws NetworkException for transport errors and InvalidOperationException for anything
 * else.
 */
using IdentityModel.Client;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// Gets a client-credentials token for the application and keeps it until it expires.
    /// </summary>
    internal class ClientTokenProvider : ITokenProvider
    {
        private string _token;
        private DateTime _expireIn;

        /// <summary>
        /// A token counts only while the current UTC time is before its expiry; a new instance has
        /// a null token, so its first call always fetches one.
        /// </summary>
        public bool IsAuthenticated => _token != null && _expireIn > DateTime.UtcNow;

        public async Task ApplyToken(HttpClient httpclient)
        {
            if (!IsAuthenticated)
            {
                using (var client = new HttpClient())
                {
                    var request = new ClientCredentialsTokenRequest
                    {
                        Address = GlobalSettings.Token_Endpoint,
                        ClientId = "YOUR_CLIENT_ID",
                        ClientSecret = "YOUR_CLIENT_SECRET",
                        Scope = "api.acc"
                    };
                    var response = await client.RequestClientCredentialsTokenAsync(request).ConfigureAwait(false);
                    if (response.IsError)
                    {
                        if (response.Exception is HttpRequestException || response.Exception is WebException)
                            throw new NetworkException(response.ErrorDescription, response.Exception);
                        throw new InvalidOperationException(Resources.Resources.CLIENTTOKENPROVIDER_TOKEN_ERROR);
                    }
                    _token = response.AccessToken;
                    // ExpiresIn is in seconds, counted from when the reply arrived: a reply with
                    // 3600 keeps the token for one hour from then.
                    _expireIn = DateTime.UtcNow.AddSeconds(response.ExpiresIn);
                }
            }
            httpclient.SetBearerToken(_token);
        }
    }
}
