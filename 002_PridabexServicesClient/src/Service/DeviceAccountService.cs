/*
 * Registers this machine with the identity server through the OAuth device authorization flow,
 * keeps the resulting access and refresh tokens in IDeviceInfoStorage, and attaches them to
 * outgoing HTTP clients. InitRegisterRequestAsync obtains a user code and reports it through a
 * callback. WaitForActivation then polls the token endpoint until a token is issued, stores the
 * tokens, optionally activates the device, and raises ActivatedSuccessful. ApplyToken refreshes an
 * expired access token under a single-entry semaphore before it sets the bearer header.
 * UnlinkAsync and failed activations revoke the tokens and clear storage, and unlinking also
 * broadcasts a LogoutMessage.
 */
namespace Pridabex.Services.Client.Service
{
    using DeferredEvents;
    using global::IdentityModel.Client;
    using GalaSoft.MvvmLight.Messaging;
    using Pridabex.API.Common.Organization.DTO;
    using Pridabex.API.Common.Organization.Services;
    using Pridabex.Services.Client.ConnectedService.Abstract;
    using Pridabex.Services.Client.ConnectedService.Extensions;
    using Pridabex.Services.Client.Exceptions;
    using Pridabex.Services.Client.Service.Abstract;
    using Pridabex.Services.Client.Service.Exceptions;
    using Pridabex.Services.Client.ViewModel.Messages;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    internal class DeviceAccountService : IDeviceAccountService, ITokenProvider
    {
        public DeviceAccountService(IDeviceInfoStorage storage, IMessenger messenger, IDevice devService, ILoggerService logger,  IInitConfigurationService initConfigurationService)
        {
            this._storage = storage;
            this._messenger = messenger;
            this._logger = logger;
            this._initConfigurationService = initConfigurationService;
            this._devService = devService;
        }

        /// <summary>
        /// Raised after the tokens are stored and, for device registrations, after activation
        /// succeeds. It is awaited through DeferredEvents, so the flow continues only once handlers
        /// complete their deferrals.
        /// </summary>
        public event EventHandler<DeferredEventArgs> ActivatedSuccessful;

        public string Token => this._storage.Token;

        /// <summary>
        /// An empty token, as written by UnlinkAsync and RevokeTokenAndClearStorage, makes this
        /// false, and that turns ApplyToken into a no-op.
        /// </summary>
        public bool IsAuthenticated => !String.IsNullOrEmpty(this._storage.Token);

        public async Task ApplyToken(HttpClient httpclient)
        {
            if (this.IsAuthenticated)
            {
                // ExpireIn holds an absolute UTC instant, the save time plus the server's lifetime
                // in seconds, so this compares moments rather than durations.
                if (this._storage.ExpireIn < DateTime.UtcNow)
                {
                    await this._refreshLock.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
                    try
                    {
                        // Second check after the wait: a caller that queued behind another one
                        // skips the refresh once the first caller has stored a new expiry.
                        if (this._storage.ExpireIn < DateTime.UtcNow)
                        {
                            await this.RefreshToken().ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                    finally
                    {
                        // Released in finally, so a failed refresh does not leave later callers
                        // blocked. The failed refresh still propagates its exception and skips the
                        // header.
                        this._refreshLock.Release();
                    }
                }
                
                // Reads storage again, so the header carries the refreshed token whenever one was
                // just obtained.
                httpclient.SetBearerToken(this._storage.Token);
            }
        }

        /// <summary>
        /// Loops until activation completes or ct is cancelled. One authorization response is
        /// reused across passes and is replaced only after its code expires. NetworkException and
        /// InvalidOperationException leave the loop and propagate, while cancellation during
        /// polling surfaces as OperationCanceledException. If ct is already cancelled on entry, the
        /// method returns without contacting the server.
        /// </summary>
        public async Task InitRegisterRequestAsync(Func<string, TimeSpan, System.Threading.Tasks.Task> OnUserCodeAdquired, bool fromPerson, CancellationToken ct)
        {
            using(HttpClient httpClient = new HttpClient())
            {
                DeviceAuthorizationResponse response = null;
                Boolean exit = false;
                while(!exit && !ct.IsCancellationRequested)
                {
                    try
                    {
                        if(response == null)
                            response = await this.InitDeviceAuthorization(httpClient, OnUserCodeAdquired, ct).ConfigureAwait(continueOnCapturedContext: false);

                        // A response without ExpiresIn gets a 300-second window. For example,
                        // ExpiresIn 600 sets the deadline ten minutes from now.
                        await this.WaitForActivation(httpClient, response, DateTime.UtcNow.AddSeconds(response.ExpiresIn ?? 300), fromPerson, ct).ConfigureAwait(continueOnCapturedContext: false);
                        exit = true;
                    }
                    //El codigo de confirmación ha expirado, por alguna razon no logre confirmar a tiempo, tengo que pedir uno nuevo
                    catch(ArgumentException ex) when (ex.ParamName == "ExpiresIn")
                    {
                        // Only the ArgumentException that WaitForActivation throws with ParamName
                        // "ExpiresIn" arrives here, so the two strings must match. Clearing
                        // response forces a new user code on the next pass.
                        response = null;
                    }
                    catch (NetworkException)
                    {
                        throw;
                    }
                    catch (InvalidOperationException)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// RevokeToken only logs its failures, so storage is cleared and the logout message is sent
        /// even when revocation could not reach the server. Both revocation calls share one
        /// HttpClient.
        /// </summary>
        public async Task UnlinkAsync()
        {
            if (!String.IsNullOrEmpty(this._storage.RefreshToken) || !String.IsNullOrEmpty(this._storage.Token))
            {
                using (HttpClient httpclient = new HttpClient())
                {
                    if (!String.IsNullOrEmpty(this._storage.RefreshToken))
                    {
                        await this.RevokeToken(httpclient, this._storage.RefreshToken).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    if (!String.IsNullOrEmpty(this._storage.Token))
                    {
                        await this.RevokeToken(httpclient, this._storage.Token).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            // Empty tokens and DateTime.MinValue reset storage, so IsAuthenticated becomes false.
            await this._storage.SaveTokenInfo(String.Empty, String.Empty, DateTime.MinValue).ConfigureAwait(continueOnCapturedContext: false);
            // Sent after storage has been cleared, so receivers already see this service as
            // unauthenticated.
            this._messenger.Send<LogoutMessage>(new LogoutMessage(isTokenExpired: false, deviceDeleted: true));
        }

        /// <summary>
        /// Returns only a successful response. Transport failures (HttpRequestException or
        /// WebException) become NetworkException, and every other error is logged and becomes
        /// InvalidOperationException. InitRegisterRequestAsync rethrows both.
        /// </summary>
        private async Task<DeviceAuthorizationResponse> InitDeviceAuthorization(HttpClient httpClient, Func<string, TimeSpan, System.Threading.Tasks.Task> OnUserCodeAdquired, CancellationToken ct)
        {
            // Reports an empty code with zero lifetime before asking the server. After an expiry,
            // this is the first thing the callback receives on the retry pass.
            await OnUserCodeAdquired.Invoke(String.Empty, TimeSpan.Zero);
            var requestDevice = new DeviceAuthorizationRequest { Address = GlobalSettings.DeviceAuthorize_Endpoint, ClientId = "YOUR_CLIENT_ID" };
            var response = await httpClient.RequestDeviceAuthorizationAsync(requestDevice, ct).ConfigureAwait(continueOnCapturedContext: false);
            if (!response.IsError)
            {
                // The lifetime arrives in seconds and is passed on as a TimeSpan, so ExpiresIn 300
                // becomes five minutes.
                await OnUserCodeAdquired.Invoke(response.UserCode, TimeSpan.FromSeconds(response.ExpiresIn.Value));
                return response;
            }
            else if(response.Exception != null)
            {
                if (response.Exception is HttpRequestException || response.Exception is WebException)
                {
                    throw new NetworkException();
                }
            }

            // Reached for non-transport exceptions and for error responses that carry no
            // exception. In the second case the server's error description is logged instead.
            if(response.Exception != null)
            {
                this._logger.Error(response.Exception, Resources.TechnicalResources.DeviceAccountService_InitDeviceAuthorization);
            }
            else
            {
                this._logger.Error(null, "DeviceAccountService -> InitDeviceAuthorization -> " + response.ErrorDescription);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Polls until a token is issued. Any error response, including a still-pending approval,
        /// waits Interval seconds and tries again, until expireInUTC passes and the
        /// ArgumentException tells the caller to start over.
        /// </summary>
        private async Task WaitForActivation(HttpClient httpClient, DeviceAuthorizationResponse authResponse, DateTime expireInUTC, bool fromPerson, CancellationToken ct)
        {
            var requestToken = new DeviceTokenRequest { Address = GlobalSettings.Token_Endpoint, ClientId = "YOUR_CLIENT_ID", DeviceCode = authResponse.DeviceCode };
            Boolean exit = false;
            while (!exit)
            {
                if (expireInUTC < DateTime.UtcNow)
                {
                    // The parameter name "ExpiresIn" is what the catch filter in
                    // InitRegisterRequestAsync matches on.
                    throw new ArgumentException(Resources.TechnicalResources.DeviceAccountService_RequestExpired, "ExpiresIn");
                }
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
                try
                {
                    var resp = await httpClient.RequestDeviceTokenAsync(requestToken, ct).ConfigureAwait(continueOnCapturedContext: false);
                    if (!resp.IsError)
                    {
                        // The tokens are stored before ActivateDeviceAsync runs, and
                        // ActivateDeviceAsync clears them again if activation fails. The expiry is
                        // absolute: ExpiresIn 3600 stores a moment one hour from now.
                        await this._storage.SaveTokenInfo(resp.AccessToken, resp.RefreshToken, DateTime.UtcNow.AddSeconds(resp.ExpiresIn)).ConfigureAwait(continueOnCapturedContext: false);

                        // When fromPerson is true, device activation is skipped, but the success
                        // event is raised in both cases.
                        if (!fromPerson)
                        {
                            await this.ActivateDeviceAsync(resp).ConfigureAwait(continueOnCapturedContext: false);
                        }

                        await this.OnActivatedSuccessful().ConfigureAwait(continueOnCapturedContext: false);
                        exit = true;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                if (!exit)
                {
                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }
                    // Interval is in seconds, so a value of 5 waits 5000 ms. Passing ct lets
                    // cancellation end the wait with an exception.
                    await Task.Delay(authResponse.Interval * 1000, ct).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }

        /// <summary>
        /// An invalid_grant error means the refresh token itself was rejected and surfaces as
        /// ServiceAuthenticationException. Transport failures become NetworkException, and any
        /// other error carries its HTTP status in HttpRequestExceptionEx.
        /// </summary>
        private async Task RefreshToken()
        {
            using (HttpClient httpClient = new HttpClient())
            {
                RefreshTokenRequest refreshRequest = new RefreshTokenRequest { Address = GlobalSettings.Token_Endpoint, ClientId = "YOUR_CLIENT_ID", Scope = "api.org api.mkt api.salessync", RefreshToken = this._storage.RefreshToken };
                TokenResponse response = await httpClient.RequestRefreshTokenAsync(refreshRequest).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsError)
                {
                    if (response.Error == "invalid_grant")
                    {
                        throw new ServiceAuthenticationException();
                    }
                    else if (response.Exception != null)
                    {
                        if (response.Exception is HttpRequestException || response.Exception is WebException)
                        {
                            throw new Pridabex.Services.Client.Exceptions.NetworkException(response.ErrorDescription, response.Exception);
                        }
                    }
                    throw new ConnectedService.Base.HttpRequestExceptionEx(response.HttpStatusCode);
                }
                // Both tokens and the new absolute expiry are saved together, so the refresh token
                // returned by the server replaces the stored one.
                await this._storage.SaveTokenInfo(response.AccessToken, response.RefreshToken, DateTime.UtcNow.AddSeconds(response.ExpiresIn)).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Reports the machine's OS version, machine name and current culture name to the device
        /// endpoint.
        /// </summary>
        private async Task ActivateDeviceAsync(TokenResponse resp)
        {
            var activation = new DeviceActivation
            {
                MachineModel = Environment.OSVersion.ToString(),
                MachineName = Environment.MachineName,
                Culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name,
            };
            // A legacy license code is sent only when the configuration reports one.
            if (this._initConfigurationService.HasLegacyLicense)
            {
                activation.LegacyLicense = this._initConfigurationService.Legacy.LicenseCode;
            }
            // Each failure path first revokes the tokens just issued and clears storage, so a
            // failed activation leaves the service unauthenticated. License conflicts and bad
            // requests become LegacyLicenseMismatchingException, and other exceptions are rethrown
            // unchanged.
            try
            {
                await this._devService.AsDevice().ActivateAsync(activation).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Pridabex.Services.Client.Exceptions.NetworkException)
            {
                await this.RevokeTokenAndClearStorage(resp).ConfigureAwait(continueOnCapturedContext: false);
                throw;
            }
            catch (API.Common.Organization.PDO.LegacyLicenseLinkedException)
            {
                await this.RevokeTokenAndClearStorage(resp).ConfigureAwait(continueOnCapturedContext: false);
                throw new LegacyLicenseMismatchingException();
            }
            catch (ConnectedService.Base.BadRequestException)
            {
                await this.RevokeTokenAndClearStorage(resp).ConfigureAwait(continueOnCapturedContext: false);
                throw new LegacyLicenseMismatchingException();
            }
            catch (Exception)
            {
                await this.RevokeTokenAndClearStorage(resp).ConfigureAwait(continueOnCapturedContext: false);
                throw;
            }
        }

        /// <summary>
        /// Revokes the two tokens from the given response, not the ones in storage. RevokeToken
        /// swallows its errors, so storage is cleared even when revocation fails.
        /// </summary>
        private async Task RevokeTokenAndClearStorage(TokenResponse resp)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                await RevokeToken(httpClient, resp.AccessToken).ConfigureAwait(continueOnCapturedContext: false);
                await RevokeToken(httpClient, resp.RefreshToken).ConfigureAwait(continueOnCapturedContext: false);
                await this._storage.SaveTokenInfo(String.Empty, String.Empty, DateTime.MinValue).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Exceptions from the revocation call are logged and discarded, so callers continue with
        /// clearing local state.
        /// </summary>
        private async Task RevokeToken(HttpClient httpClient, String token)
        {
            var revokeRequest = new TokenRevocationRequest { Address = GlobalSettings.Revocation_Endpoint, ClientId = "YOUR_CLIENT_ID", Token = token };
            try
            {
                await httpClient.RevokeTokenAsync(revokeRequest).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this._logger?.Error(e, Resources.TechnicalResources.DeviceAccountService_RevokeToken);
            }
        }

        /// <summary>
        /// Awaits the event's handlers before WaitForActivation ends its loop.
        /// </summary>
        private async Task OnActivatedSuccessful()
        {
            await this.ActivatedSuccessful.InvokeAsync(this, DeferredEvents.DeferredEventArgs.Empty).ConfigureAwait(continueOnCapturedContext: false);
            return;
        }

        private readonly IDeviceInfoStorage _storage;
        private readonly IMessenger _messenger;
        private readonly ILoggerService _logger;
        private readonly IInitConfigurationService _initConfigurationService;
        private readonly IDevice _devService;
        /// <summary>
        /// Initial and maximum count of 1, so at most one ApplyToken caller refreshes the token at
        /// a time.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
    }
}
