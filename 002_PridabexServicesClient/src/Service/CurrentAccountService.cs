/*
 * Tracks the signed-in person and the activated device, with the corporation, company and
 * workplace they belong to, as observable properties. It subscribes to the login and activation
 * events of the person and device account services; each handler reloads data from the remote
 * services and then broadcasts an authenticated message through the messenger. A device reload
 * needs exactly one device, company and workplace, and stores the result through the device info
 * storage; InitializeAsync rebuilds the same state from that storage at startup. A logout message
 * clears the matching account and, once neither service is authenticated, the organisation data as
 * well.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Pridabex.API.Common.Account.Services;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Service.Exceptions;
using Pridabex.Services.Client.ViewModel.Messages;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service
{
    internal class CurrentAccountService : ObservableObject, ICurrentAccountService
    {
        private readonly IMessenger _msgService;
        private readonly ILoggerService _logger;

        private readonly IPersonAccountService _personService;
        private readonly IDeviceAccountService _deviceService;
        private readonly IDeviceInfoStorage _deviceStorageService;
        private readonly IInitConfigurationService _initConfigurationService;

        private readonly IAccount _accService;
        private readonly ICorporation _corpService;
        private readonly IDevice _devService;

        /// <summary>
        /// These stay null until a reload or logout sets them; the Corporation, Company and
        /// WorkPlace getters put empty objects in place of null.
        /// </summary>
        private PersonAccount _person = null;
        private DeviceAccount _device = null;
        private Corporation _corporation = null;
        private Company _company = null;
        private WorkPlace _workplace = null;

        public CurrentAccountService(IMessenger msgService, IPersonAccountService personService,
                                     IDeviceAccountService deviceService, IDeviceInfoStorage deviceInfoStorage,
                                     IInitConfigurationService initConfigurationService,
                                     IAccount accService, ICorporation corpService, IDevice devService,
                                     ILoggerService logger)
        {
            _msgService = msgService;
            _logger = logger;

            _personService = personService;
            _deviceService = deviceService;
            _deviceStorageService = deviceInfoStorage;

            _initConfigurationService = initConfigurationService;

            _accService = accService;
            _corpService = corpService;
            _devService = devService;

            // Subscribing here means any login or activation after construction triggers a reload.
            _personService.LoginSuccessful += PersonService_LoginSuccessful;
            _deviceService.ActivatedSuccessful += DeviceService_ActivatedSuccessful;

            _msgService.Register<LogoutMessage>(this, OnLogoutMessage, false);
        }

        public bool IsPerson => Person is not null;
        public PersonAccount Person
        {
            get => _person;
            private set => Set(ref _person, value);
        }
        public bool IsDevice => Device is not null;
        public DeviceAccount Device
        {
            get => _device;
            private set => Set(ref _device, value);
        }
        public Corporation Corporation
        {
            // The getter never returns null: a missing value is replaced by an empty object
            // written straight into the field, bypassing Set, so no change notification is raised
            // for it.
            get => _corporation ??= new Corporation(null);
            private set => Set(ref _corporation, value);
        }
        public Company Company
        {
            get => _company ??= new Company(null);
            private set => Set(ref _company, value);
        }
        public WorkPlace WorkPlace
        {
            get => _workplace ??= new WorkPlace(null);
            private set => Set(ref _workplace, value);
        }
        /// <summary>
        /// Derived from the services rather than from Person or Device, so OnLogoutMessage has to
        /// raise its change notification by hand.
        /// </summary>
        public bool IsAuthenticated => _personService.IsAuthenticated || _deviceService.IsAuthenticated;

        public ConnectedService.Abstract.ITokenProvider AsDevice() => _deviceService;
        public ConnectedService.Abstract.ITokenProvider AsPerson() => _personService;

        /// <summary>
        /// Only device state is restored, synchronously, from storage, and only when the device
        /// service is already authenticated. If the stored corporation lacks exactly one company
        /// and one workplace, the organisation is reset to empty objects and Device is left as it
        /// was.
        /// </summary>
        public Task InitializeAsync()
        {
            if (_deviceService.IsAuthenticated)
            {
                try
                {
                    InitInnerData(_deviceStorageService.Device, _deviceStorageService.Corporation);
                }
                catch (RequiredDeviceInformationException)
                {
                    Corporation = new Corporation(null);
                    Company = new Company(null);
                    WorkPlace = new WorkPlace(null);
                }
            }
            return Task.FromResult(true);
        }

        public async Task ReloadPersonAsync()
        {
            if (!_personService.IsAuthenticated)
                throw new ServiceAuthenticationException();

            try
            {
                // The corporation is fetched first so that a mismatch aborts the reload before the
                // account is requested or any property changes.
                var org = await _corpService.AsPerson().GetAsync().ConfigureAwait(false);

                // A corporation that is already loaded and not empty, for example from an
                // activated device, must equal the one the person belongs to.
                if (_corporation is not null && !_corporation.IsEmpty && !_corporation.Equals(org))
                    throw new CorporationMismatchingException();

                var acc = await _accService.GetMeAsync().ConfigureAwait(false);

                Person = new PersonAccount(acc);
                Corporation = new Corporation(org);

                // Only the first company is used. WorkPlace is not touched, and the loaded message
                // is sent only when a company list exists.
                if (org?.Companies is not null)
                {
                    Company = new Company(org.Companies.FirstOrDefault());

                    _msgService.Send(new CompanyProfileLoadedMessage(true, false));
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                throw;
            }
            catch (Exception ex) when (ex is WebException or HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, TechnicalResources.CurrentAccountService_ReloadPersonAsync);

                throw;
            }

        }

        public async Task ReloadDeviceAsync()
        {
            if (!_deviceService.IsAuthenticated)
                throw new ServiceAuthenticationException();

            try
            {
                var devs = await _devService.AsDevice().GetListAsync().ConfigureAwait(false);

                // Zero devices or more than one both count as missing device information.
                if (devs is null || devs.Count != 1)
                    throw new RequiredDeviceInformationException();

                var org = await _corpService.AsDevice().GetAsync().ConfigureAwait(false);

                // This throws before assigning anything if the corporation shape is wrong.
                InitInnerData(devs.SingleOrDefault(), org);

                // This runs after the properties are assigned, so a mismatch leaves the new values
                // in place but skips saving and the messages.
                CheckCorporationConsistency(Device, Company);

                // The data is saved only after every check passes, so InitializeAsync later
                // restores a validated device.
                await _deviceStorageService.SaveInfo(org, devs.SingleOrDefault()).ConfigureAwait(false);

                _msgService.Send(new CompanyProfileLoadedMessage(false, true));
                if (Device.HasLicense)
                    _msgService.Send(new AdquiredLicenseMessage(Device.LicenseCode));
            }
            catch (ServiceAuthenticationException)
            {
                throw;
            }
            catch (RequiredDeviceInformationException)
            {
                throw;
            }
            catch (NetworkException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, TechnicalResources.CurrentAccountService_ReloadDeviceAsync);

                throw;
            }
        }

        /// <summary>
        /// Every check runs before any assignment, so the five properties change together or not at
        /// all. For example, a corporation with two companies throws and leaves the previous
        /// values. The device argument itself is not checked.
        /// </summary>
        private void InitInnerData(API.Common.Organization.DTO.Device dev, API.Common.Organization.DTO.Corporation corp)
        {
            if (corp is null || corp.Companies is null || corp.Companies.Count != 1)
                throw new RequiredDeviceInformationException();

            var comp = corp.Companies.Single();

            if (comp is null || comp.WorkPlaces is null || comp.WorkPlaces.Count != 1)
                throw new RequiredDeviceInformationException();

            var wp = comp.WorkPlaces.Single();

            Device = new DeviceAccount(dev);
            Corporation = new Corporation(corp);
            Company = new Company(comp);
            WorkPlace = new WorkPlace(wp);
        }

        /// <summary>
        /// Applies only when a legacy license exists. The business ID is compared with the current
        /// culture, ignoring case. The license code must match exactly, and only when the current
        /// Device has a license.
        /// </summary>
        private void CheckCorporationConsistency(DeviceAccount device, Company company)
        {
            if (!_initConfigurationService.HasLegacyLicense)
                return;

            if (!_initConfigurationService.Legacy.BusinessID.Equals(company.BusinessID, StringComparison.CurrentCultureIgnoreCase))
                throw new CorporationMismatchingException();

            if (Device.HasLicense && Device.LicenseCode != _initConfigurationService.Legacy.LicenseCode)
                throw new CorporationMismatchingException();
        }

        private async void PersonService_LoginSuccessful(object sender, DeferredEvents.DeferredEventArgs e)
        {
            // Disposing the deferral at the end of the handler releases the raising service; a
            // failure is passed to Complete instead of escaping the async void method.
            using var def = e.GetDeferral();
            try
            {
                await ReloadPersonAsync().ConfigureAwait(false);

                // Sent only after a successful reload.
                _msgService.Send(new AuthenticatedMessage(true, false));
            }
            catch (Exception ex)
            {
                def.Complete(ex);
            }
        }

        private async void DeviceService_ActivatedSuccessful(object sender, DeferredEvents.DeferredEventArgs e)
        {
            using var def = e.GetDeferral();
            try
            {
                await ReloadDeviceAsync().ConfigureAwait(false);

                _msgService.Send(new AuthenticatedMessage(false, true));
            }
            catch (Exception ex)
            {
                def.Complete(ex);
            }
        }

        /// <summary>
        /// Both flags may be set in one message. Once nothing is authenticated, setting the
        /// organisation to null makes the getters return fresh empty objects.
        /// </summary>
        private void OnLogoutMessage(LogoutMessage info)
        {
            if (info.AsPerson)
                Person = null;
            if (info.AsDevice)
                Device = null;

            RaisePropertyChanged(nameof(IsAuthenticated));

            if (!IsAuthenticated)
            {
                Corporation = null;
                Company = null;
                WorkPlace = null;
            }
        }
    }
}
