/*
 * Drives a four-tab sign-up wizard: an info page, person registration, company registration and a
 * final page. The tab index and Step are kept in sync, and NextCommand acts on the current Step,
 * handing validation and submission to PersonViewModel.Complete and CompanyViewModel.Complete. A
 * step counts as complete once its child view model has disabled its controls, so going back to a
 * finished tab moves forward again without resubmitting. Cancelling asks for confirmation and logs
 * out if a person was already registered, while a completed company step sends cancel and the end
 * commands to the dashboard. InitializeAsync resumes at the company tab when the current account
 * has a person but an empty corporation.
 */
using System;
using System.Threading.Tasks;
using Pridabex.API.Common.Account.Services;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ViewModel.Base;
using GalaSoft.MvvmLight.Command;
using Pridabex.Services.Client.Exceptions;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Input;
using Pridabex.Services.Client.ViewModel.Store;
using Pridabex.API.Common.Account.DTO;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Validations;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Service.Abstract;

namespace Pridabex.Services.Client.ViewModel.SignUp
{
    class SignUpViewModel : CancellableViewModel, ITitle
    {
        #region properties

        #region Private Members
        private readonly IPersonAccountService _personService;
        private readonly ICurrentAccountService _accServ;
        private readonly IInitConfigurationService _initConfigurationService;

        private Steps _steps;
        private int _actualIndex;
        private bool _infoRead;
        /// <summary>
        /// Set just before each dashboard root navigation from the end commands or a cancel after
        /// the company step, which turns IsCancelable false.
        /// </summary>
        private bool _navigatingToDashboard;
        private ICommand _nextCommand;
        private ICommand _endSignUpCommand;
        private ICommand _buyLicenseCommand;
        private bool _isLogginOut;
        /// <summary>
        /// Set once the user confirms cancelling, so later QueryToCancel calls do not show the
        /// question again.
        /// </summary>
        private bool _isCanceled;
        #endregion

        #region View Models
        public PersonViewModel PersonViewModel { get; }
        public CompanyViewModel CompanyViewModel { get; }
        #endregion

        #region Constructors
        public SignUpViewModel(IRegister registerService, ICompany companyService, ICountry countryService, IPersonAccountService personService, ICurrentAccountService accServ, IInitConfigurationService initConfigurationService)
        {
            _accServ = accServ;
            _personService = personService;
            _initConfigurationService = initConfigurationService;
            PersonViewModel = new PersonViewModel(registerService, personService);
            CompanyViewModel = new CompanyViewModel(companyService, countryService, initConfigurationService);
            _infoRead = false;
            _isCanceled = false;
            Step = Steps.Info;
            // Setting the index also sets Step, so the explicit Step assignment above is repeated
            // by this line.
            ActualTabIndex = 0;
        }
        #endregion

        public Steps Step
        {
            get { return _steps; }
            private set
            {
                Set(() => Step, ref _steps, value);
            }
        }
        public bool InfoRead
        {
            get
            {
                return _infoRead;
            }
        }
        /// <summary>
        /// The setter maps the tab to a step: 0 Info, 1 RegisterPerson, 2 RegisterCompany, 3
        /// FinalStep. Any other index changes only the tab and leaves Step as it was.
        /// </summary>
        public int ActualTabIndex
        {
            get { return _actualIndex; }
            set
            {
                Set(() => ActualTabIndex, ref _actualIndex, value);
                switch (value)
                {
                    case 0:
                        Step = Steps.Info;
                        break;
                    case 1:
                        Step = Steps.RegisterPerson;
                        break;
                    case 2:
                        Step = Steps.RegisterCompany;
                        break;
                    case 3:
                        Step = Steps.FinalStep;
                        break;
                }
            }
        }
        /// <summary>
        /// Completion is read from the child view model having disabled its controls, not from a
        /// separate flag, so the two stay consistent.
        /// </summary>
        public bool IsFirstStepComplete => !PersonViewModel.EnableControls;
        public bool IsSecondStepComplete => !CompanyViewModel.EnableControls;
        public string Title => Resources.Resources.SIGNUP_Title;
        public bool IsLogginOut
        {
            get { return _isLogginOut; }
            private set { Set(() => IsLogginOut, ref _isLogginOut, value); }
        }
        public ICommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(NextCommandExecute));
            }
        }
        public ICommand EndSignUpCommand
        {
            get
            {
                return _endSignUpCommand ?? (_endSignUpCommand = new RelayCommand(EndSignUpCommandExecuted));
            }
        }
        public ICommand BuyLicenseCommand
        {
            get
            {
                return _buyLicenseCommand ?? (_buyLicenseCommand = new RelayCommand(BuyLicenseCommandExecuted));
            }
        }
        #endregion

        #region execute commands       

        /// <summary>
        /// Acts only after the company step is complete; otherwise the command does nothing. The
        /// dashboard becomes the root, with the StoreViewModel type passed as the navigation
        /// argument.
        /// </summary>
        private async void BuyLicenseCommandExecuted()
        {
            if (IsSecondStepComplete)
            {
                _navigatingToDashboard = true;
                await NavigationService.NavigateAsRootAsync<DashBoardViewModel>(typeof(StoreViewModel));
            }
        }

        /// <summary>
        /// Same guard as the license command, but it passes the DeviceActivateViewModel type to the
        /// dashboard navigation instead.
        /// </summary>
        private async void EndSignUpCommandExecuted()
        {
            if (IsSecondStepComplete)
            {
                _navigatingToDashboard = true;
                await NavigationService.NavigateAsRootAsync<DashBoardViewModel>(typeof(DeviceActivateViewModel));
            }
        }

        private async void NextCommandExecute()
        {
            switch (Step)
            {
                case Steps.Info:
                    ActualTabIndex = 1;
                    // InfoRead has no setter, so the field is written here and the change is
                    // raised by hand.
                    _infoRead = true;
                    RaisePropertyChanged(() => InfoRead);
                    break;
                case Steps.RegisterPerson:
                    // When the person is already registered and the user is back on tab 1, this
                    // moves to tab 2 without calling Complete again.
                    if (ActualTabIndex == 1 && IsFirstStepComplete)
                    {
                        ActualTabIndex = 2;
                        return;
                    }
                    // If Complete returns false, Step stays RegisterPerson and the tab stays on 1,
                    // so the user can correct the form and press Next again.
                    IsBusy = true;
                    if (await PersonViewModel.Complete())
                    {
                        // The company form is initialized only after the person has been
                        // registered.
                        await CompanyViewModel.InitializeAsync(null);
                        RaisePropertyChanged(() => CompanyViewModel);
                        Step = Steps.RegisterCompany;
                        ActualTabIndex = 2;
                        RaisePropertyChanged(() => IsFirstStepComplete);
                    }
                    // Raised whether or not Complete succeeded, so bindings to the person form
                    // refresh after either outcome.
                    RaisePropertyChanged(() => PersonViewModel);
                    IsBusy = false;
                    break;
                case Steps.RegisterCompany:
                    // Same shortcut as the person step: a finished company step on tab 2 just
                    // advances to the final tab.
                    if (ActualTabIndex == 2 && IsSecondStepComplete)
                    {
                        ActualTabIndex = 3;
                        return;
                    }
                    IsBusy = true;
                    if (await CompanyViewModel.Complete())
                    {
                        // Runs only after the company was accepted; reload errors are swallowed
                        // inside, so the wizard still reaches the final step.
                        await PostRegisterCompany();
                        Step = Steps.FinalStep;
                        ActualTabIndex = 3;
                        RaisePropertyChanged(() => IsSecondStepComplete);
                    }
                    IsBusy = false;
                    break;
                case Steps.FinalStep:
                    await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region DialogHelpers
        /// <summary>
        /// Cancelling stays allowed until a dashboard navigation has started.
        /// </summary>
        public override bool IsCancelable
        {
            get { return !_navigatingToDashboard; }
        }

        /// <summary>
        /// Returns true only when the user confirms and, if a person was registered, the logout
        /// does not throw. A completed company step never prompts: it goes to the dashboard and
        /// returns false. If logout throws, false is returned, and because _isCanceled is already
        /// set, later calls return false without prompting.
        /// </summary>
        public override async Task<bool> QueryToCancel()
        {
            if (IsSecondStepComplete)
            {
                _navigatingToDashboard = true;
                await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
                return false;
            }

            if (!_isCanceled && await this.DialogService.ShowMessageAsync(Title, Resources.Resources.SIGNUP_CancelQuestion, MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Affirmative)
            {
                _isCanceled = true;
                // A logout is needed only when the person step created an account.
                if (IsFirstStepComplete)
                {
                    try
                    {
                        IsLogginOut = true;
                        await _personService.LogoutAsync();
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        // Runs whether the logout succeeds or throws, so the busy indicator for
                        // logging out is always cleared.
                        IsLogginOut = false;
                    }
                }
                return true;
            }
            return false;
        }
        #endregion

        public override async Task InitializeAsync(object objNavigation)
        {
            // Resumes a sign-up where the person exists but no corporation does. It jumps to the
            // company tab and loads the existing person into the person form. In any other state
            // nothing changes and the wizard starts at Info.
            if (_accServ.Person != null && _accServ.Corporation.IsEmpty)
            {
                ActualTabIndex = 2;
                Step = Steps.RegisterCompany;
                await PersonViewModel.InitializeAsync(_accServ.Person);
                await CompanyViewModel.InitializeAsync(null);
                RaisePropertyChanged(() => PersonViewModel);
                RaisePropertyChanged(() => IsFirstStepComplete);
                RaisePropertyChanged(() => CompanyViewModel);
            }

        }

        /// <summary>
        /// Reloads the current person after the company is registered. Failures are logged and not
        /// rethrown.
        /// </summary>
        private async Task PostRegisterCompany()
        {
            try
            {
                await _accServ.ReloadPersonAsync();
            }
            catch (Exception e)
            {
                LoggerService.Error(e, "SignUpViewModel --> PostRegisterCompany");
            }
        }
    }
}
