/*
 * Lets the user choose a workplace and a device, then registers and activates this machine for
 * them. InitializeAsync loads the workplaces and then the devices into the bound collections.
 * AddDeviceCommand checks the two selections and runs InitProcess. InitProcess starts the
 * device-account registration and hands it OnUserCodeAdquired, which sends a DeviceActivation
 * built from the selections. When a legacy license is configured, only workplaces that match its
 * data are offered. When a database device ID is configured, only that device is offered. Load
 * failures switch the view to a retry state, and activation failures are shown as dialogs.
 */
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.PDO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Extensions;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Service.Exceptions;
using Pridabex.Services.Client.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pridabex.Services.Client.ViewModel
{
    internal class DeviceActivateViewModel : CancellableViewModel, ITitle
    {
        #region private

        private readonly ICompany _companyService;
        private readonly IDevice _deviceService;
        private readonly IDeviceAccountService _devAccService;
        private readonly ICurrentAccountService _currentaccService;
        private readonly IInitConfigurationService _initService;
        /// <summary>
        /// One entry per company and workplace pair, built by LoadCompaniesAndWorkPlaces; replaced
        /// as a whole rather than edited in place.
        /// </summary>
        private ObservableCollection<CompaniesResolved> _companies;
        private ObservableCollection<Device> _devices;
        private CompaniesResolved _selectedWorkPlace;
        private ShowControls _showWorkPlaceControl;
        private Device _selectedDevice;
        private bool _showRetryButton;
        private bool _isActivatingState;
        /// <summary>
        /// Set by LoadDevices when the configured database device was found in the list;
        /// AddDeviceCommandExecuted reads it to choose the wording of the confirmation question.
        /// </summary>
        private bool _isDatabaseDeviceID;
        private ICommand _retryCommand;
        private ICommand _addDeviceCommand;
        private string _messageError;
        private string _iconError;
        private bool _isWorkPlacesEnable;
        private bool _showSupportWorkPlacesMsn;
        private bool _showSupportDeviceMsn;

        #endregion private

        #region properties

        public ObservableCollection<CompaniesResolved> Companies
        {
            get => _companies;
            set
            {
                _companies = value;
                RaisePropertyChanged(nameof(Companies));
            }
        }

        public CompaniesResolved SelectedWorkPlace
        {
            get => _selectedWorkPlace;
            set
            {
                _selectedWorkPlace = value;
                RaisePropertyChanged(nameof(SelectedWorkPlace));
            }
        }

        public ObservableCollection<Device> Devices
        {
            get => _devices;
            set
            {
                _devices = value;
                RaisePropertyChanged(nameof(Devices));
            }
        }

        public Device SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }

        /// <summary>
        /// Set only in the non-legacy branch of LoadCompaniesAndWorkPlaces: OnlyLabel when exactly
        /// one workplace exists, OnlyCombo otherwise.
        /// </summary>
        public ShowControls ShowWorkPlaceControl
        {
            get => _showWorkPlaceControl;
            set
            {
                _showWorkPlaceControl = value;
                RaisePropertyChanged(nameof(ShowWorkPlaceControl));
            }
        }

        /// <summary>
        /// Turned on by any failure in LoadDataAsync and off again at the start of the next load;
        /// RetryCommand then reruns the load.
        /// </summary>
        public bool ShowRetryButton
        {
            get => _showRetryButton;
            private set
            {
                _showRetryButton = value;
                RaisePropertyChanged(nameof(ShowRetryButton));
            }
        }

        public bool IsActivatingState
        {
            get => _isActivatingState;
            private set
            {
                _isActivatingState = value;
                RaisePropertyChanged(nameof(IsActivatingState));
            }
        }

        public string MessageError
        {
            get => _messageError;
            private set
            {
                _messageError = value;
                RaisePropertyChanged(nameof(MessageError));
            }
        }

        public string IconError
        {
            get => _iconError;
            private set
            {
                _iconError = value;
                RaisePropertyChanged(nameof(IconError));
            }
        }

        public string Title => Resources.Resources.DEVICEACTIVATE_Title;

        public bool ShowSupportDevicesMsn
        {
            get => _showSupportDeviceMsn;
            private set
            {
                _showSupportDeviceMsn = value;
                RaisePropertyChanged(nameof(ShowSupportDevicesMsn));
            }
        }

        public bool ShowSupportWorkPlacesMsn
        {
            get => _showSupportWorkPlacesMsn;
            private set
            {
                _showSupportWorkPlacesMsn = value;
                RaisePropertyChanged(nameof(ShowSupportWorkPlacesMsn));
            }
        }

        /// <summary>
        /// Turned off when the legacy license matches no workplace, so the selector cannot be used.
        /// </summary>
        public bool IsWorkPlacesEnable
        {
            get => _isWorkPlacesEnable;
            private set
            {
                _isWorkPlacesEnable = value;
                RaisePropertyChanged(nameof(IsWorkPlacesEnable));
            }
        }

        /// <summary>
        /// Commands are created on first read and cached, so bindings always get the same instance.
        /// </summary>
        public ICommand RetryCommand => _retryCommand ?? (_retryCommand = new RelayCommand(RetryCommandExecuted));

        public ICommand AddDeviceCommand => _addDeviceCommand ?? (_addDeviceCommand = new RelayCommand(AddDeviceCommandExecuted));

        /// <summary>
        /// Runs as async void because RelayCommand takes a plain Action; any exception escaping
        /// InitProcess would not reach the caller. Both selections are checked first, because
        /// OnUserCodeAdquired dereferences them without checks.
        /// </summary>
        private async void AddDeviceCommandExecuted()
        {
            if (SelectedWorkPlace == null)
            {
                await DialogService.ShowErrorAsync(Title, Resources.Resources.DEVICEACTIVATE_SelectWorkPlace_Message);
                return;
            }

            if (SelectedDevice == null)
            {
                await DialogService.ShowErrorAsync(Title, Resources.Resources.DEVICEACTIVATE_SelectDevice_Message);
                return;
            }

            // The placeholder device added by LoadDevices has Guid.Empty, so a new device skips
            // the question. An existing device needs confirmation, with special wording when it is
            // the configured database device. Choosing No cancels.
            if (SelectedDevice.Id != Guid.Empty)
            {
                string questionMsn = string.Empty;
                if (_isDatabaseDeviceID)
                {
                    questionMsn = Resources.Resources.DEVICEACTIVATE_AccessQuestion_DatabaseDeviceID;
                }
                else
                {
                    questionMsn = Resources.Resources.DEVICEACTIVATE_AccessQuestion_Message;
                }
                var msnResult = await DialogService.ShowMessageAsync(Title, questionMsn, MessageDialogStyle.AffirmativeAndNegative);
                if (msnResult == MessageDialogResult.Negative)
                {
                    return;
                }
            }

            await InitProcess();
        }

        private async void RetryCommandExecuted()
        {
            // InitializeAsync ignores its navigation argument, so null is passed.
            await InitializeAsync(null);
        }

        #endregion properties

        public DeviceActivateViewModel(ICompany companyService, IDevice deviceService, IDeviceAccountService devAccService, ICurrentAccountService currentAccService, IInitConfigurationService initService)
        {
            // The company and device services are used through AsPerson(); the other services are
            // stored as given.
            _companyService = companyService.AsPerson();
            _deviceService = deviceService.AsPerson();
            _devAccService = devAccService;
            _currentaccService = currentAccService;
            _initService = initService;
            // Both collections exist from construction, so LoadDevices can Add to Devices and
            // bindings never see null.
            Companies = new ObservableCollection<CompaniesResolved>();
            Devices = new ObservableCollection<Device>();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await LoadDataAsync();
        }

        /// <summary>
        /// Loads the companies before the devices, so a failure in the first step leaves the
        /// devices unloaded. The catch blocks run from most specific to most general. Only
        /// unexpected exceptions are logged, and every failure shows the retry button with an icon
        /// and a message. IsBusy is cleared in finally on every path.
        /// </summary>
        private async Task LoadDataAsync()
        {
            try
            {
                ShowRetryButton = false;
                IsBusy = true;
                await LoadCompaniesAndWorkPlaces();
                await LoadDevices();
            }
            catch (HttpRequestExceptionEx)
            {
                ShowRetryButton = true;
                IconError = "../Resources/Img/ic_noWifi.png";
                MessageError = Resources.Resources.EXCEPTION_HttpRequest_Ex_Message;
            }
            catch (NetworkException)
            {
                ShowRetryButton = true;
                IconError = "../Resources/Img/ic_noWifi.png";
                MessageError = Resources.Resources.EXCEPTION_Network_Message;
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, TechnicalResources.DeviceActivateViewModel_LoadDataAsync);
                ShowRetryButton = true;
                IconError = "../Resources/Img/ic_noWifi.png";
                MessageError = Resources.Resources.EXCEPTION_General_Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Resets the support message and enables the selector before loading, so a retry starts
        /// clean. A null or empty result leaves Companies and the selection unchanged.
        /// </summary>
        private async Task LoadCompaniesAndWorkPlaces()
        {
            ShowSupportWorkPlacesMsn = false;
            IsWorkPlacesEnable = true;
            var companies = await _companyService.GetAsync();
            if (companies != null)
            {
                // Flattens to one entry per workplace. Companies A{W1,W2} and B{W3} give three
                // entries: (A,W1), (A,W2), (B,W3).
                var companiesResolved = companies
                    .SelectMany(c => c.WorkPlaces, (c, wp) => new CompaniesResolved(c, wp))
                    .ToList();

                if (companiesResolved.Count > 0)
                {
                    // With a legacy license, only pairs that pass CheckWorkPlacesExist are offered
                    // and the first is selected. If none pass, the support message is shown and
                    // the selector is disabled instead.
                    if (_initService.HasLegacyLicense)
                    {
                        var legacy = _initService.Legacy;
                        var workPlacesLegacy = companiesResolved.Where(c => CheckWorkPlacesExist(c.Company, c.Workplace, legacy)).ToList();
                        if (workPlacesLegacy == null || workPlacesLegacy.Count == 0)
                        {
                            ShowSupportWorkPlacesMsn = true;
                            IsWorkPlacesEnable = false;
                        }
                        else
                        {
                            Companies = new ObservableCollection<CompaniesResolved>(workPlacesLegacy);
                            SelectedWorkPlace = workPlacesLegacy.First();
                        }
                    }
                    else
                    {
                        Companies = new ObservableCollection<CompaniesResolved>(companiesResolved);
                        SelectedWorkPlace = Companies.First();
                        ShowWorkPlaceControl = companiesResolved.Count == 1 ? ShowControls.OnlyLabel : ShowControls.OnlyCombo;
                    }
                }
            }
        }

        /// <summary>
        /// Every test must pass for a match. The business IDs are compared trimmed and
        /// case-sensitive. The streets are trimmed and upper-cased (invariant culture) before
        /// scoring. An empty value on either side of these two fields fails the match.
        /// </summary>
        private bool CheckWorkPlacesExist(Company comp, WorkPlace wp, LegacyLicense legacy)
        {
            if (String.IsNullOrEmpty(comp.BusinessID) || String.IsNullOrEmpty(legacy.BusinessID))
            {
                return false;
            }
            if (comp.BusinessID.Trim() != legacy.BusinessID.Trim())
            {
                return false;
            }
            if (String.IsNullOrEmpty(wp.Street) || String.IsNullOrEmpty(legacy.Street))
            {
                return false;
            }
            // A similarity score below 0.8 rejects the match. A score of exactly 0.8 passes.
            if (wp.Street.Trim().ToUpperInvariant().SimilarityWith(legacy.Street.Trim().ToUpperInvariant()) < 0.8)
            {
                return false;
            }
            // Postal code and phone are compared untrimmed, ignoring case under the current
            // culture; a missing one on the workplace never matches.
            if (wp.PostalCode == null || wp.Phone == null ||
                !wp.PostalCode.Equals(legacy.PostalCode, StringComparison.CurrentCultureIgnoreCase) ||
                !wp.Phone.Equals(legacy.Phone, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends to Devices without clearing it first. A null list from the service is treated as
        /// an empty one.
        /// </summary>
        private async Task LoadDevices()
        {
            ShowSupportDevicesMsn = false;
            var devices = await _deviceService.GetListAsync();
            if (devices == null)
            {
                devices = new List<Device>();
            }

            var databaseDeviceID = _initService.DatabaseDeviceID;
            // When a database device ID is configured, only that device is offered and selected.
            // If the list does not contain it, the support message is shown and no device is
            // added.
            if (_initService.DatabaseDeviceID != Guid.Empty)
            {
                var dbDevice = devices.Where(d => d.Id.Equals(_initService.DatabaseDeviceID)).FirstOrDefault();
                if (dbDevice != null)
                {
                    Devices.Add(dbDevice);
                    SelectedDevice = Devices.Last();
                    _isDatabaseDeviceID = true;                    
                }
                else 
                {
                    ShowSupportDevicesMsn = true;
                    _isDatabaseDeviceID = false;
                }
            }
            else
            {
                _isDatabaseDeviceID = false;
                // With no configured ID, a single placeholder with Guid.Empty stands for
                // registering a new device, named from resources.
                Devices.Add(new Device { Id = Guid.Empty, FriendlyName = Resources.Resources.DEVICEACTIVATE_FriendlyName, MachineName = Resources.Resources.DEVICEACTIVATE_MachineName });
                SelectedDevice = Devices.Last();
            }
        }

        /// <summary>
        /// Records any exception and a code in the inner catch blocks, then shows the matching
        /// dialog after them. 0 means success and returns without a dialog; 1 to 5 follow the order
        /// of the catch blocks. Dialogs are skipped once the operation has been cancelled. Only
        /// code 5 is logged. IsActivatingState is cleared in finally.
        /// </summary>
        private async Task InitProcess()
        {
            try
            {
                object ex = null;
                int v = 0;

                IsActivatingState = true;

                try
                {
                    // The true flag is passed to the registration request, with OnUserCodeAdquired
                    // as the callback for the user code. Navigation to the dashboard, as the new
                    // root, happens only when the operation was not cancelled.
                    await _devAccService.InitRegisterRequestAsync(OnUserCodeAdquired, true, CancellationToken);
                    if (!IsCanceled)
                    {
                        await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
                    }
                }
                catch (NetworkException netEx)
                {
                    ex = netEx;
                    v = 1;
                }
                catch (LegacyLicenseMismatchingException llEx)
                {
                    ex = llEx;
                    v = 2;
                }
                catch (CorporationMismatchingException cmEx)
                {
                    ex = cmEx;
                    v = 3;
                }
                catch (InvalidOperationException invopEx)
                {
                    ex = invopEx;
                    v = 4;
                }
                catch(Exception exception)
                {
                    ex = exception;
                    v = 5;
                }

                switch (v)
                {
                    case 1:
                        if (!IsCanceled)
                        {
                            await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_Network_Message);
                        }
                        break;
                    case 2:
                        if (!IsCanceled)
                        {
                            await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_LegacyLicenseMismatching_Message);
                        }
                        break;
                    case 3:
                        if (!IsCanceled)
                        {
                            await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_CorporationMismatching_Message);
                        }
                        break;
                    case 4:
                        if (!IsCanceled)
                        {
                            await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
                        }
                        break;
                    case 5:
                        var general = (Exception)ex;
                        LoggerService.Error(general, TechnicalResources.DeviceActivateViewModel_InitProcess);
                        if (!IsCanceled)
                        {
                            await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
                        }
                        break;
                    default:
                        return;
                }
            }
            finally
            {
                IsActivatingState = false;
            }
        }

        /// <summary>
        /// Does nothing for a null or empty user code. Otherwise it activates with the selected
        /// device's Id (Guid.Empty for the placeholder) and the selected workplace's ID. It also
        /// sends the OS version, machine name and current culture name.
        /// </summary>
        private async Task OnUserCodeAdquired(string usercode, TimeSpan expireIn)
        {
            if (!String.IsNullOrEmpty(usercode))
            {
                var activation = new DeviceActivation
                {
                    UserCode = usercode,
                    DeviceId = SelectedDevice.Id,
                    MachineModel = Environment.OSVersion.ToString(),
                    MachineName = Environment.MachineName,
                    Culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name,
                    WorkPlaceId = SelectedWorkPlace.Workplace.WorkPlaceId,
                    ApplyLicense = true
                };

                if (_initService.HasLegacyLicense)
                {
                    // The legacy license code is attached only when a legacy license is
                    // configured.
                    activation.LegacyLicense = _initService.Legacy.LicenseCode;
                }

                try
                {
                    await _deviceService.ActivateAsync(activation);
                }
                catch (LegacyLicenseLinkedException)
                {
                    throw new LegacyLicenseMismatchingException();
                }
                catch (BadRequestException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Pairs one company with one of its workplaces for binding. The private setters keep both
        /// values fixed after construction.
        /// </summary>
        public class CompaniesResolved
        {
            #region properties

            private Company _company;

            public Company Company
            {
                get => _company;
                private set => _company = value;
            }

            private WorkPlace _workplace;

            public WorkPlace Workplace
            {
                get => _workplace;
                private set => _workplace = value;
            }

            #endregion properties

            public CompaniesResolved(Company company, WorkPlace workplace)
            {
                _company = company;
                _workplace = workplace;
            }
        }
    }
}
