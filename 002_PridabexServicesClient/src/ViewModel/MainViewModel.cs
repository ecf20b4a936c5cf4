/*
 * Drives the application shell: the clock, title, root-navigation flag, login status image and
 * main menu. InitializeAsync initializes the current account service and routes to the start
 * screen or the dashboard, adding the matching menu items. That choice depends on authentication
 * and on whether the device id matches the configuration's database device id. Messenger handlers
 * registered in the constructor keep the menu, title and root flag in step with later events, and
 * Cleanup unregisters them and stops the timer. Menu commands confirm and perform logout or device
 * unlinking, and the back command either navigates back or closes the cloud services.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IdentityModel.Client;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.Services.Client.Helpers;

using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.ViewModel.Messages;
using Pridabex.API.Common.Organization.Services;

namespace Pridabex.Services.Client.ViewModel
{
    internal class MainViewModel : ViewModelBase
    {
        #region Services

        private readonly IMessenger _msgService;
        private readonly ICurrentAccountService _accService;
        private readonly IDeviceAccountService _deviceAccount;
        private readonly IPersonAccountService _perAccService;
        private readonly IInitConfigurationService _initConfService;

        #endregion

        /// <summary>
        /// Mirrors the IsRoot value of the latest NavigateToMessage and is exposed as InRoot.
        /// </summary>
        private bool _isRoot;

        private ICommand _backCommand;
        private ICommand _menuItemCommand;
    
        /// <summary>
        /// Created lazily on the first read of Time and released by Cleanup; null means no timer is
        /// running.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Written only by OnTitleMessage and starts empty.
        /// </summary>
        private string _title;

        #region Constructor

        public MainViewModel(IMessenger msgService, ICurrentAccountService accService, IDeviceAccountService deviceAccount,
            IPersonAccountService personAccService, IInitConfigurationService initConfigurationService)
        {
            _msgService = msgService;
            _accService = accService;
            _deviceAccount = deviceAccount;
            _perAccService = personAccService;
            _initConfService = initConfigurationService;

            MenuItems = new AsyncObservableCollection<MainMenuItem>();
            _title = string.Empty;

            // Each registration here is paired with an Unregister call in Cleanup for the same
            // message type and handler.
            _msgService.Register<NavigateToMessage>(this, OnNavigateMessage);
            _msgService.Register<CompanyProfileLoadedMessage>(this, OnCompanyProfileLoadedMessage);
            _msgService.Register<LogoutMessage>(this, OnLogoutMessage);
            _msgService.Register<TitleMessage>(this, OnTitleMessage);
        }

        #endregion

        #region Home
        public string Time
        {
            get
            {
                // Reading Time starts the one-minute timer on first use, so the clock refreshes
                // only after a binding has read it once.
                CheckTimer();
                // Formats one DateTime.Now value twice, with the current culture's short-date and
                // short-time patterns separated by a space; showing minutes only fits the
                // one-minute refresh.
                return string.Format("{0:d} {0:t}", DateTime.Now);
            }
        }

        public string Title => _title;
        #endregion

        #region Root View

        public bool InRoot
        {
            get => _isRoot;
            private set => Set(ref _isRoot, value);
        }

        public bool IsAuthenticated
        {
            get
            {
                if (_accService == null)
                    return false;

                return _accService.IsAuthenticated;
            }
        }

        public DashBoardLogStates ImageMenuState
        {
            get
            {
                // The both-logged test must come first, because a person and a device together
                // would otherwise match PersonLogged.
                if (_accService.Person != null && _accService.Device != null)
                    return DashBoardLogStates.BothLogged;

                if (_accService.Person != null)
                    return DashBoardLogStates.PersonLogged;

                if (_accService.Device != null)
                    return DashBoardLogStates.DeviceLogged;

                return DashBoardLogStates.NoneLogged;
            }
        }

        public string LoadingMessage
        {
            get
            {
                // Derived from ImageMenuState, so it must be raised again whenever that property
                // is; NoneLogged falls through to the default init message.
                switch (ImageMenuState)
                {
                    case DashBoardLogStates.PersonLogged:
                        return Resources.Resources.MAIN_Loading_CloseSession_Person;
                    case DashBoardLogStates.DeviceLogged:
                        return Resources.Resources.MAIN_Loading_CloseSession_Device;
                    case DashBoardLogStates.BothLogged:
                        return Resources.Resources.MAIN_Loading_Redirect_Dashboard;
                    default:
                        return Resources.Resources.MAIN_Loading_Init;
                }
            }
        }

        #endregion

        #region Options

        public ObservableCollection<MainMenuItem> MenuItems { get; private set; }
        /// <summary>
        /// Typed as RelayCommand&lt;MainMenuItemType&gt;, so the view must pass a MainMenuItemType
        /// as the command parameter.
        /// </summary>
        public ICommand MenuItemCommand => _menuItemCommand ?? (_menuItemCommand = new RelayCommand<MainMenuItemType>(OnMenuItemCommand));

        /// <summary>
        /// GoDashBoard and Profile navigate without confirmation. Closing the session and unlinking
        /// go ahead only on an Affirmative dialog result, and any other answer returns with no side
        /// effects.
        /// </summary>
        private async void OnMenuItemCommand(MainMenuItemType type)
        {
            switch (type)
            {
                case MainMenuItemType.GoDashBoard:
                    await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
                    break;
                case MainMenuItemType.Profile:                    
                    await NavigationService.NavigateToAsync<ProfileUserViewModel>();
                    break;
                case MainMenuItemType.CloseSession:
                    if (await DialogService.ShowMessageAsync(Resources.Resources.MENU_Option_LogOut_Title,
                            Resources.Resources.MENU_Option_LogOut_Message,
                            MessageDialogStyle.AffirmativeAndNegative) != MessageDialogResult.Affirmative)
                        return;
                    try
                    {
                        IsBusy = true;
                        // A failed logout is logged and reported, and the finally clears IsBusy in
                        // both outcomes; this method does not change the menu itself.
                        await _perAccService.LogoutAsync();
                    }
                    catch (Exception ex)
                    {
                        LoggerService.Error(ex, TechnicalResources.MainViewModel_OnMenuItemCommand_CloseUserSession);
                        await DialogService.ShowErrorAsync(Title, Resources.Resources.MAIN_CloseUserSesion_Error);

                    }
                    finally
                    {
                        IsBusy = false;
                    }
                    break;
                case MainMenuItemType.UnlinkDevice:
                    if (await DialogService.ShowMessageAsync(Resources.Resources.MENU_Option_UnlinkDevice_Title,
                            Resources.Resources.MENU_Option_UnlinkDevice_Message,
                            MessageDialogStyle.AffirmativeAndNegative) != MessageDialogResult.Affirmative)
                        return;

                    try
                    {
                        IsBusy = true;
                        await _deviceAccount.UnlinkAsync();
                    }
                    catch (Exception ex)
                    {
                        LoggerService.Error(ex, TechnicalResources.MainViewModel_OnMenuItemCommand_UnlinkDevice);
                        await DialogService.ShowErrorAsync(Title, Resources.Resources.MAIN_UnlinkDevice_Error);
                    }
                    finally
                    {
                        IsBusy = false;
                    }

                    // Runs whether or not UnlinkAsync threw: with no person signed in, the start
                    // screen becomes the root; otherwise the current page stays.
                    if (_accService.Person == null)
                        await NavigationService.NavigateAsRootAsync<InitViewModel>();
                    break;
                // These two types are accepted but do nothing.
                case MainMenuItemType.ShoppingHistory:
                    break;
                case MainMenuItemType.AsPerson:
                    break;
            }
        }
        

        public ICommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand<int>(OnBackCommand));

        /// <summary>
        /// A parameter of 2 only navigates back. Any other value tries to log the person out,
        /// logging any failure, and then always sends CloseCloudServices(true).
        /// </summary>
        private async void OnBackCommand(int parameter)
        {
            //El parámetro es para tomar un criterio a la hora de cerrar la cloud

            if (parameter == 2)
            {
                await NavigationService.NavigateBackAsync();
            }
            else
            {
                try
                {
                    if (_perAccService != null)
                        await _perAccService.LogoutAsync();
                }
                catch (Exception ex)
                {
                    LoggerService.Error(ex, TechnicalResources.MainViewModel_OnMenuItemCommand_CloseUserSession);
                }
                _msgService.Send(new CloseCloudServices(true));
            }
        }

        #endregion

        private void CheckTimer()
        {
            // The guard keeps at most one timer and one Tick subscription at a time.
            if (_timer != null) return;

            _timer = new DispatcherTimer();
            _timer.Tick += Timer_Tick;
            _timer.Interval = TimeSpan.FromMinutes(1);
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Time);
        }

        #region Initialization
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            try
            {
                // The account service is initialized before any of its state is read, because
                // every branch below depends on IsAuthenticated, Device and Person.
                await _accService.InitializeAsync();

                if (_accService.IsAuthenticated)
                {
                    // When authenticated with no device, the start screen receives
                    // DeviceTokenInvalid, which there forces the activation button on.
                    if (_accService.Device == null)
                        await NavigationService.NavigateAsRootAsync<InitViewModel>(new AuthExceptionsResolve(AuthException.DeviceTokenInvalid));
                    else
                    {
                        // Example: a device id that differs from DatabaseDeviceID adds only
                        // UnlinkDevice and sends the start screen a MismatchingDevice result, so
                        // no person items are added even when a person is signed in.
                        if (_accService.Device.DeviceId != _initConfService.DatabaseDeviceID)
                        {
                            // IsBusy is cleared before navigating so the busy state does not cover
                            // the next page; the finally clears it again.
                            IsBusy = false;
                            
                            if (_accService.Device != null)
                                AddMenuItem(MainMenuItemType.UnlinkDevice);

                            await NavigationService.NavigateAsRootAsync<InitViewModel>(
                                new AuthExceptionsResolve(AuthException.MismatchingDevice));
                        }
                        else
                        {
                            IsBusy = false;
                            await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();

                            if (_accService.Person != null)
                            {
                                // Added in the order Profile, GoDashBoard, CloseSession, then
                                // UnlinkDevice, which sets their order in MenuItems when the
                                // collection starts empty.
                                AddMenuItem(MainMenuItemType.Profile);
                                AddMenuItem(MainMenuItemType.GoDashBoard);
                                AddMenuItem(MainMenuItemType.CloseSession);                                
                            }

                            if (_accService.Device != null)
                                AddMenuItem(MainMenuItemType.UnlinkDevice);
                        }
                    }
                }
                else
                {
                    await NavigationService.NavigateAsRootAsync<InitViewModel>();
                }

                // Raised on every path that completes without throwing, so the status image,
                // loading text and authenticated flag reflect the state just loaded.
                RaisePropertyChanged(() => ImageMenuState);
                RaisePropertyChanged(() => LoadingMessage);
                RaisePropertyChanged(() => IsAuthenticated);
            }
            catch (Exception ex)
            {
                // Any failure, including a navigation error, is only logged, and the notifications
                // above are then skipped.
                LoggerService.Error(ex, TechnicalResources.MainViewModel_InitializeAsync);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Msg Received
        private void OnNavigateMessage(NavigateToMessage msg)
        {
            InRoot = msg.IsRoot;
        }

        private void OnCompanyProfileLoadedMessage(CompanyProfileLoadedMessage msg)
        {
            
            // A message can carry both flags; AddMenuItem skips types already present, so a
            // message that arrives after InitializeAsync does not duplicate entries.
            if (msg.FromPerson)
            {
                AddMenuItem(MainMenuItemType.Profile);
                AddMenuItem(MainMenuItemType.GoDashBoard);
                AddMenuItem(MainMenuItemType.CloseSession);
            }

            if (msg.FromDevice)
            {
                AddMenuItem(MainMenuItemType.UnlinkDevice);
            }

            RaisePropertyChanged(() => IsAuthenticated);
            RaisePropertyChanged(() => LoadingMessage);
            RaisePropertyChanged(() => ImageMenuState);
        }

        private async void OnLogoutMessage(LogoutMessage info)
        {
            // Removes the three person items; taking the first match of each type is enough
            // because AddMenuItem keeps at most one item per type.
            if (info.AsPerson)
            {
                MainMenuItem delItem = null;

                delItem = MenuItems.FirstOrDefault(i => i.Type == MainMenuItemType.Profile);
                if (delItem != null)
                    MenuItems.Remove(delItem);

                delItem = MenuItems.FirstOrDefault(i => i.Type == MainMenuItemType.GoDashBoard);
                if (delItem != null)
                    MenuItems.Remove(delItem);

                delItem = MenuItems.FirstOrDefault(i => i.Type == MainMenuItemType.CloseSession);
                if (delItem != null)
                    MenuItems.Remove(delItem);
            }

            if (info.AsDevice)
            {
                MainMenuItem delItem = null;
                delItem = MenuItems.FirstOrDefault(i => i.Type == MainMenuItemType.UnlinkDevice);
                if (delItem != null)
                    MenuItems.Remove(delItem);
            }

            // IsAuthenticated is raised and then read to choose the new root: the dashboard while
            // still authenticated, otherwise the start screen.
            RaisePropertyChanged(() => IsAuthenticated);

            if (IsAuthenticated)
                await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
            else
                await NavigationService.NavigateAsRootAsync<InitViewModel>();

            RaisePropertyChanged(() => ImageMenuState);
            RaisePropertyChanged(() => LoadingMessage);
        }

        private void OnTitleMessage(TitleMessage titleMessage)
        {
            _title = titleMessage.Title;
            RaisePropertyChanged(() => Title);
        }
        #endregion

        private void AddMenuItem(MainMenuItemType type)
        {
            // Keeps one entry per type: a repeated add is ignored, so the adds from initialization
            // and from messages can overlap without duplicates.
            if(!MenuItems.Any(i=> i.Type == type))
                MenuItems.Add(new MainMenuItem(type));
        }

        public override void Cleanup()
        {
            // Stopping and unhooking the timer before nulling the field lets a later read of Time
            // build a fresh timer through CheckTimer.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
            }
            // Unregisters the same four handlers registered in the constructor, then defers to the
            // base cleanup.
            _msgService.Unregister<NavigateToMessage>(this, OnNavigateMessage);
            _msgService.Unregister<CompanyProfileLoadedMessage>(this, OnCompanyProfileLoadedMessage);
            _msgService.Unregister<LogoutMessage>(this,OnLogoutMessage);
            _msgService.Unregister<TitleMessage>(this, OnTitleMessage);

            base.Cleanup();
        }
    }


}
