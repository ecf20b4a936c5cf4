/*
 * Drives the cloud account client services and view models over HTTP against a CloudApiServer.
 * CloudServerFixture starts that server once for the test class at GlobalSettings.Api_BaseAddress
 * and disposes it afterwards. Services are built directly, each with a RequestProvider whose
 * TokenProvider is the signed-in PersonAccountService or the registered DeviceAccountService, so
 * every call carries that account's token. SignUpAsync registers a person and logs in, and can
 * also create a company whose first work place the device tests link to. Each test signs up with
 * its own e-mail address, so accounts on the shared server do not collide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using CloudServer;
using GalaSoft.MvvmLight.Messaging;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Store.DTO;
using Pridabex.Services.Client;
using Pridabex.Services.Client.ConnectedService;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Service;
using Pridabex.Services.Client.ViewModel.Store;
using Xunit;

namespace Pridabex.Tests
{
    // Starts the cloud API stand-in where the client's address setting points (this machine).
    public class CloudServerFixture : IDisposable
    {
        /// <summary>
        /// xUnit builds this fixture once for CloudClientTests, shares it among that class's tests
        /// and disposes it after the last one.
        /// </summary>
        public CloudServerFixture()
        {
            // The server listens at the same base address the client services send to, so none of
            // them needs an address passed in.
            Server = new CloudApiServer(GlobalSettings.Api_BaseAddress);
            Server.Start();
        }

        public CloudApiServer Server { get; }

        public void Dispose() => Server.Dispose();
    }

    // The cloud-account jobs through the client's own services and view models against the
    // server stand-in. The client's container also builds the WPF dialog service, which Mono
    // cannot load, so the services are joined here as the container joins them, each request
    // provider carrying the token that AsPerson or AsDevice would choose.
    public class CloudClientTests : IClassFixture<CloudServerFixture>
    {
        /// <summary>
        /// The one password used for every account the tests register.
        /// </summary>
        private const string Password = "secreto123";

        /// <summary>
        /// A request provider that attaches the token from the given person or device account to
        /// each request.
        /// </summary>
        private static RequestProvider With(ITokenProvider token) => new RequestProvider { TokenProvider = token };

        // Registers a person and signs in, as the first sign-up step does; with a company too
        // when asked, as the second step does.
        private static async Task<PersonAccountService> SignUpAsync(string email, Action<Company> onCompany = null)
        {
            // Registration needs no token, so it goes through a bare RequestProvider.
            await new RegisterService(new RequestProvider()).RegisterAsync(new RegisterPerson { FirstName = "Ana", LastName = "Ruiz", Email = email, Password = Password });
            var person = new PersonAccountService(new Messenger());
            await person.LoginAsync(email, Password);
            // The company is added with the person's token, and the created Company, with its work
            // places, is handed to the callback.
            if (onCompany != null)
                onCompany(await new CompanyService(With(person)).AddAsync(new Company { Name = "Salón Ana", BusinessID = "B12345678", Street = "Calle Mayor 1" }));
            return person;
        }

        [Fact]
        public async Task LogInWithARegisteredAccountAndWithAWrongPassword()
        {
            await new RegisterService(new RequestProvider()).RegisterAsync(new RegisterPerson { FirstName = "Luis", Email = "luis@example.com", Password = Password });
            var person = new PersonAccountService(new Messenger());

            // A wrong password throws ServiceAuthenticationException and leaves the service signed
            // out.
            await Assert.ThrowsAsync<ServiceAuthenticationException>(() => person.LoginAsync("luis@example.com", "otra1234"));
            Assert.False(person.IsAuthenticated);

            await person.LoginAsync("luis@example.com", Password);
            // With the right password the token reaches the account endpoint, which returns the
            // first name given at registration.
            Assert.Equal("Luis", (await new AccountService(With(person)).GetMeAsync()).FirstName);
            await person.LogoutAsync();
            Assert.False(person.IsAuthenticated);
        }

        [Fact]
        public async Task DeviceRegistrationCompletesOnceTheUserCodeIsActivated()
        {
            WorkPlace workPlace = null;
            // The callback keeps the first work place of the new company, and the device is then
            // activated for it.
            var person = await SignUpAsync("eva@example.com", c => workPlace = c.WorkPlaces[0]);
            var messenger = new Messenger();
            var storage = new DeviceInfoIsolatedStorage();
            var init = new InitConfigurationService();
            init.Init(null, () => Guid.Empty);
            var device = new DeviceAccountService(storage, messenger, new DeviceService(new RequestProvider()), new DeferredLoggerService(), init);
            try
            {
                // As the activation screen does: the person activates the code the device shows.
                string shownCode = null;
                // InitRegisterRequestAsync calls back with each user code and its expiry; an empty
                // code is skipped, and for a real code the person activates it for the work place,
                // after which the device must become authenticated.
                await device.InitRegisterRequestAsync(async (code, expireIn) =>
                {
                    if (code == string.Empty)
                        return;
                    shownCode = code;
                    // Before activation the device does not yet hold a token.
                    Assert.False(device.IsAuthenticated);
                    await new DeviceService(With(person)).ActivateAsync(new DeviceActivation { UserCode = code, WorkPlaceId = workPlace.WorkPlaceId, MachineName = "CAJA1" });
                }, true, CancellationToken.None);

                Assert.NotNull(shownCode);
                // With its own token the device lists exactly one device, named as it was
                // activated, and sees the single company and work place it was linked to.
                Assert.True(device.IsAuthenticated);
                var devices = await new DeviceService(With(device)).GetListAsync();
                Assert.Equal("CAJA1", Assert.Single(devices).MachineName);
                Assert.Equal(workPlace.WorkPlaceId, Assert.Single(Assert.Single((await new CorporationService(With(device)).GetAsync()).Companies).WorkPlaces).WorkPlaceId);
            }
            finally
            {
                // Unlinking in finally removes the registration even when an assertion fails, and
                // signs the device out.
                await device.UnlinkAsync();
            }
            Assert.False(device.IsAuthenticated);
        }

        [Fact]
        public async Task TwoRequestsAfterTheDeviceTokenExpiredRefreshItOnce()
        {
            WorkPlace workPlace = null;
            var person = await SignUpAsync("ines@example.com", c => workPlace = c.WorkPlaces[0]);
            var storage = new DeviceInfoIsolatedStorage();
            var init = new InitConfigurationService();
            init.Init(null, () => Guid.Empty);
            var device = new DeviceAccountService(storage, new Messenger(), new DeviceService(new RequestProvider()), new DeferredLoggerService(), init);
            try
            {
                await device.InitRegisterRequestAsync(async (code, expireIn) =>
                {
                    if (code != string.Empty)
                        await new DeviceService(With(person)).ActivateAsync(new DeviceActivation { UserCode = code, WorkPlaceId = workPlace.WorkPlaceId, MachineName = "CAJA2" });
                }, true, CancellationToken.None);
                // The stored token and refresh token are kept but marked as expired a minute ago,
                // so the next request must refresh first.
                await storage.SaveTokenInfo(storage.Token, storage.RefreshToken, DateTime.UtcNow.AddMinutes(-1));

                // The server takes each refresh token once: both requests must go out with the one new token.
                var devices = new DeviceService(With(device));
                // Two requests run in parallel; if each refreshed on its own, the second would
                // reuse a spent refresh token, so success with a future ExpireIn shows that one
                // refresh served both.
                await Task.WhenAll(devices.GetListAsync(), devices.GetListAsync());
                Assert.True(storage.ExpireIn > DateTime.UtcNow);
            }
            finally
            {
                await device.UnlinkAsync();
            }
        }

        [Fact]
        public async Task AnOrderStaysUnpaid()
        {
            var person = await SignUpAsync("olga@example.com", c => { });
            var orders = new OrderService(With(person));

            // Adding an order returns the payment gateway URL the payment screen opens.
            var info = await orders.AddAsync(new Order { PaymentMethod = PaymentMethod.PayPal, Total = 145.2m });
            Assert.False(string.IsNullOrEmpty(info.PaymentGatewayUrl));

            // The payment screen polls until PAID; it never comes, so only cancelling ends it.
            var postPayment = new PostPaymentViewModel(orders);
            // Cancellation after one second is the only way out of the wait, so it must end in
            // OperationCanceledException or a subclass, and the order is still PENDING afterwards.
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1)))
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => postPayment.WaitForOrderStatusUpdate(info.OrderNumber, cts.Token));
            Assert.Equal(OrderStatus.PENDING, (await orders.GetInfoAsync(info.OrderNumber)).Status);
        }

        [Fact]
        public async Task ALicenceIsRefused()
        {
            var person = await SignUpAsync("pablo@example.com");
            var license = new LicenseService(With(person));

            // A new account has no licence available, and applying one with a random id is refused
            // with BadRequestException.
            Assert.False(await license.HasAvailableAsync());
            await Assert.ThrowsAsync<BadRequestException>(() => license.ApplyAsync(Guid.NewGuid()));
        }

        [Fact]
        public async Task TheClientSelectorsAndTemplatesReachTheMarketingCache()
        {
            // The program asks as its device; the stand-in gives the selectors and templates to any signed-in account.
            var person = await SignUpAsync("rosa@example.com");
            // A unique temp folder; the static Consts cache paths are pointed into it, so the
            // files read below are the ones this test wrote.
            string carpeta = Path.Combine(Path.GetTempPath(), "pridabex-" + Guid.NewGuid().ToString("N"));
            Consts.COMMON_APP_DATA_CACHE_FOLDER = carpeta;
            Consts.COMMON_APP_DATA_SELECTOR_FILE = Path.Combine(carpeta, "CampaignSelectors.xml");
            Consts.COMMON_APP_DATA_TEMPLATE_FILE = Path.Combine(carpeta, "CampaignTemplates.xml");

            // Downloads the selectors and templates with the person's token and writes them as XML
            // to the redirected files.
            await new CampaignService().SaveSelectorsAsync(new SelectorService(With(person)));
            await new CampaignService().SaveTemplatesAsync(new TemplateService(With(person)));

            // Read back as the Marketing screen reads its cache.
            using (var stream = File.OpenRead(Consts.COMMON_APP_DATA_SELECTOR_FILE))
            {
                // Three selectors are expected, each with display text and a raw query that
                // selects client ids.
                var selectores = (List<Selector>)new XmlSerializer(typeof(List<Selector>)).Deserialize(stream);
                Assert.Equal(3, selectores.Count);
                Assert.All(selectores, s => Assert.True(s.Texto.Length > 0 && s.TextoRAW.StartsWith("SELECT clienteID FROM Cliente")));
            }
            using (var stream = File.OpenRead(Consts.COMMON_APP_DATA_TEMPLATE_FILE))
            {
                // One template per medium (1 e-mail, 2 SMS), each naming the client for the campaign daemon to fill.
                var plantillas = (List<PlantillaRow>)new XmlSerializer(typeof(List<PlantillaRow>)).Deserialize(stream);
                // The sorted medium ids must be exactly 1 and 2, one template each, and each
                // template needs an id, a name and the client-name placeholder.
                Assert.Equal(new short[] { 1, 2 }, plantillas.Select(p => p.MedioID).OrderBy(m => m));
                Assert.All(plantillas, p => Assert.True(p.PlantillaID > 0 && p.Nombre.Length > 0 && p.PlantillaXML.Contains("{c:nombre}")));
            }
            // Removes the temp folder together with both cache files.
            Directory.Delete(carpeta, true);
        }
    }
}
