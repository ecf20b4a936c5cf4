using GalaSoft.MvvmLight.Messaging;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Service;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Messages;
using System;

namespace Pridabex.Services.Client
{
    /// <summary>
    /// The way in from the main program: the device's sign-in state kept between runs, the events
    /// raised when the device is activated or holds a licence, the cloud window, and the API
    /// services acting as the device.
    /// </summary>
    public sealed class ConnectedServicesDevice
    {
        private MainWindow _window;
        private Action _onClose;

        private ConnectedServicesDevice()
        {
            Messenger.Default.Register<AuthenticatedMessage>(this, OnAuthenticatedMessage);
            Messenger.Default.Register<AdquiredLicenseMessage>(this, msg => OnAquiredLicense?.Invoke(this, EventArgs.Empty));
            Messenger.Default.Register<CloseCloudServices>(this, msg => _window?.Dispatcher.Invoke(() => _window?.Close()));
        }

        public static ConnectedServicesDevice Instance { get; } = new ConnectedServicesDevice();

        /// <summary>
        /// Raised once the device is activated and its data loaded.
        /// </summary>
        public event EventHandler OnAuthenticate;

        /// <summary>
        /// Raised when the activated device holds a licence; RegisteredWorkPlace then carries it.
        /// </summary>
        public event EventHandler OnAquiredLicense;

        /// <summary>
        /// True while the device has stored tokens, so it is known before the window opens.
        /// </summary>
        public bool IsAuthenticate => Resolve<IDeviceAccountService>().IsAuthenticated;

        public Guid DeviceId => Resolve<IDeviceInfoStorage>().Device?.Id ?? Guid.Empty;

        /// <summary>
        /// The workplace of the activated device with its company's business id and the device's
        /// licence code; null while no device is loaded.
        /// </summary>
        public LegacyLicense RegisteredWorkPlace
        {
            get
            {
                var account = Resolve<ICurrentAccountService>();
                if (account.Device == null)
                    return null;

                var wp = account.WorkPlace;
                return new LegacyLicense(wp.Name, account.Company.BusinessID, wp.Street, wp.City, wp.StateOrProvince, wp.PostalCode, wp.Phone, account.Device.LicenseCode);
            }
        }

        /// <summary>
        /// Opens the cloud window. Closing it, from its back command or by the user, calls the
        /// configuration's OnClose.
        /// </summary>
        public void InitUI(InitConfiguration config)
        {
            DeferredLoggerService.Logger = config.Log;
            Resolve<IInitConfigurationService>().Init(config.Legacy, config.QueryDeviceId);
            _onClose = config.OnClose;

            _window = new MainWindow();
            _window.Closed += (s, e) =>
            {
                _window = null;
                _onClose?.Invoke();
            };
            Resolve<IDialogService>().SetMetroWindow(_window);
            _window.Show();
            _ = Resolve<INavigationService>().InitializeAsync(_window);
        }

        /// <summary>
        /// Gives the client's service of type T; API services act as the device.
        /// </summary>
        public T Resolve<T>()
        {
            var service = DependencyResolver.Instance.Resolve<T>();
            (service as object).AsDevice();
            return service;
        }

        private void OnAuthenticatedMessage(AuthenticatedMessage msg)
        {
            if (msg.AsDevice)
                OnAuthenticate?.Invoke(this, EventArgs.Empty);
        }
    }
}
