/*
 * Obtains an OAuth access token with the resource-owner password grant, keeps it with a computed
 * UTC expiry, and sets it as a bearer header on HttpClient instances passed to ApplyToken.
 * LoginAsync stores the token and raises LoginSuccessful. ApplyToken refreshes an expired token
 * through RefreshToken before setting the header. LogoutAsync revokes the tokens, clears the state
 * and sends a LogoutMessage. _token and _tokenExpireIn are shared state that login, refresh and
 * logout each overwrite. Login and refresh failures map to ServiceAuthenticationException for
 * invalid_grant, NetworkException for transport errors, and HttpRequestExceptionEx otherwise.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DeferredEvents;
using GalaSoft.MvvmLight.Messaging;
using IdentityModel.Client;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Messages;

namespace Pridabex.Services.Client.Service {

    internal class PersonAccountService : IPersonAccountService, ITokenProvider {

        private const string ClientId = "YOUR_CLIENT_ID";
        private const string ClientSecret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// Used for both login and refresh; offline_access is the standard scope that asks the
        /// server for a refresh token, which RefreshToken and LogoutAsync rely on.
        /// </summary>
        private const string Scopes = "api.acc api.org api.store api.mkt offline_access";

        private readonly IMessenger _messenger;
        private TokenResponse _token;
        /// <summary>
        /// UTC instant computed on receipt as now plus ExpiresIn seconds, e.g. ExpiresIn 3600
        /// received at 12:00:00 UTC counts as expired after 13:00:00.
        /// </summary>
        private DateTime _tokenExpireIn;
        /// <summary>
        /// Initial and maximum count of 1 makes this an async mutex that lets one caller at a time
        /// into the refresh path of ApplyToken.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        

        public PersonAccountService(IMessenger messenger)
        {
            _messenger = messenger;
        }

        public event EventHandler<DeferredEventArgs> LoginSuccessful;

        /// <summary>
        /// True from a successful login until logout, regardless of expiry; an expired token still
        /// counts, and ApplyToken refreshes it.
        /// </summary>
        public bool IsAuthenticated => _token != null;

        /// <summary>
        /// Requires IsAuthenticated, since _token is null before login and after logout.
        /// </summary>
        public string Token => _token.AccessToken;

        public async Task ApplyToken(HttpClient httpclient)
        {
            // Without a token the client is left unchanged, so its requests go out without an
            // Authorization header.
            if (IsAuthenticated)
            {
                if (_tokenExpireIn < DateTime.UtcNow)
                {
                    // One refresh at a time: the refresh token is spent by the first, so a
                    // request that waited here uses the token that refresh saved.
                    await _refreshLock.WaitAsync();
                    try
                    {
                        if (_tokenExpireIn < DateTime.UtcNow)
                        {
                            // If this throws, finally still releases the lock and _token is left
                            // untouched, so the next ApplyToken call tries the refresh again.
                            await RefreshToken();
                        }
                    }
                    finally
                    {
                        _refreshLock.Release();
                    }
                }
                // Reads _token after any refresh, so the header carries the newly stored access
                // token.
                httpclient.SetBearerToken(_token.AccessToken);
            }
        }

        public async Task LoginAsync(string userName, string password)
        {
            using (var httpClient = new HttpClient())
            {
                // request token
                var tokenRequest = new PasswordTokenRequest()
                {
                    Address = GlobalSettings.Token_Endpoint,
                    ClientId = ClientId,
                    ClientSecret = ClientSecret,
                    // request all the scopes we want access to in the access token
                    Scope = Scopes,
                    UserName = userName,
                    Password = password
                };

                var token = await httpClient.RequestPasswordTokenAsync(tokenRequest);
                if (token.IsError)
                {
                    // invalid_grant is the OAuth error for rejected credentials, reported as an
                    // authentication failure rather than a network one.
                    if (token.Error == "invalid_grant")
                    {
                        throw new ServiceAuthenticationException();
                    }
                    if (token.Exception != null)
                    {
                        // Only transport-level exceptions become NetworkException; other errors
                        // fall through to HttpRequestExceptionEx carrying the HTTP status code.
                        if (token.Exception is HttpRequestException || token.Exception is WebException)
                        {
                            throw new NetworkException(token.ErrorDescription, token.Exception);
                        }
                    }
                    throw new HttpRequestExceptionEx(token.HttpStatusCode);
                }

                // State is stored before the event is raised, so handlers already see
                // IsAuthenticated as true and can call ApplyToken.
                _token = token;
                _tokenExpireIn = DateTime.UtcNow.AddSeconds(_token.ExpiresIn);
                // Awaiting the deferred event means LoginAsync completes only after its handlers'
                // deferrals have completed.
                await OnLoginSuccessful().ConfigureAwait(false);
            }
        }

        public async Task LogoutAsync()
        {
            if (_token != null)
            {
                using (var httpClient = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(_token.RefreshToken))
                    {
                        // RevokeToken swallows every failure, so logout still clears local state
                        // when the revocation endpoint is unreachable.
                        await RevokeToken(httpClient, _token.RefreshToken).ConfigureAwait(false);
                    }

                    if (!string.IsNullOrEmpty(_token.AccessToken))
                    {
                        await RevokeToken(httpClient, _token.AccessToken).ConfigureAwait(false);
                    }

                    //After logout, token became invalid
                    _token = null;
                    // MinValue makes any later expiry comparison treat the cleared state as
                    // expired.
                    _tokenExpireIn = DateTime.MinValue;

                    // Sent only when a token existed; calling LogoutAsync while logged out does
                    // nothing at all.
                    _messenger.Send(new LogoutMessage(true, false));

                }
            }
        }

        /// <summary>
        /// Requires a non-null _token; the response replaces both the access and refresh tokens, so
        /// the refresh token just sent is not used again.
        /// </summary>
        private async Task RefreshToken()
        {
            using (var httpClient = new HttpClient())
            {
                // request token
                var tokenRequest = new RefreshTokenRequest()
                {
                    Address = GlobalSettings.Token_Endpoint,
                    ClientId = ClientId,
                    ClientSecret = ClientSecret,
                    // request all the scopes we want access to in the access token
                    Scope = Scopes,
                    RefreshToken = _token.RefreshToken
                };

                var token = await httpClient.RequestRefreshTokenAsync(tokenRequest).ConfigureAwait(false);
                if (token.IsError)
                {
                    if (token.Error == "invalid_grant")
                    {
                        throw new ServiceAuthenticationException();
                    }
                    if (token.Exception != null)
                    {
                        if (token.Exception is HttpRequestException || token.Exception is WebException)
                        {
                            throw new NetworkException(token.ErrorDescription, token.Exception);
                        }
                    }
                    throw new HttpRequestExceptionEx(token.HttpStatusCode);
                }

                _token = token;
                _tokenExpireIn = DateTime.UtcNow.AddSeconds(token.ExpiresIn);
            }
        }

        private async Task RevokeToken(HttpClient httpClient, string token)
        {
            var revokeRequest = new TokenRevocationRequest()
            {
                Address = GlobalSettings.Revocation_Endpoint,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                Token = token
            };
            // Revocation is best effort: error responses and exceptions are both ignored and the
            // method returns normally.
            try
            {
                var result = await httpClient.RevokeTokenAsync(revokeRequest).ConfigureAwait(false);
                if (result.IsError)
                {
                    return;
                }
            }
            catch (Exception)
            {
                //do nothing 
            }
        }

        private async Task OnLoginSuccessful()
        {
            await LoginSuccessful.InvokeAsync(this, DeferredEventArgs.Empty).ConfigureAwait(false);
        }
    }
}
