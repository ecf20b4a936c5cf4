/*
 * Collects company details for a sign-up step and sends them to the company service when the step
 * is completed. Construction seeds the country list with a single preselected Spain entry.
 * InitializeAsync later appends the other countries from the country service, or sets
 * CountryLoadError so the retry command can be offered. When the init configuration service
 * reports a legacy license, the form is prefilled from that license and editing is locked through
 * EnableControlsFromControl. In that case Complete registers the company with the previous license
 * code attached instead of adding a plain company.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.PDO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Validations;

namespace Pridabex.Services.Client.ViewModel.SignUp
{
    class CompanyViewModel : SignUpStepViewModel
    {
        private readonly ICompany _companyService;
        private readonly ICountry _countryService;
        private readonly IInitConfigurationService _initService;

        /// <summary>
        /// Starts with the Spain entry only. InitializeAsync adds to this same collection rather
        /// than replacing it, so the view sees the additions through the collection's own
        /// notifications.
        /// </summary>
        private ObservableCollection<Country> _countriesView;

        private ICommand _retryLoadCountryCommand;

        private Country _selectedCountry;
        private bool _countryLoadError;
        /// <summary>
        /// Separate from EnableControls: this flag is set false only by FillForm for a legacy
        /// license and has no setter, so each change must be announced by hand with
        /// RaisePropertyChanged.
        /// </summary>
        private bool _enableControlsFromControl;

        public CompanyViewModel(ICompany companyService, ICountry countryService, IInitConfigurationService initConfigurationService)
        {
            _companyService = companyService;
            _countryService = countryService;
            _initService = initConfigurationService;
            Name = new ValidatableObject<string>();
            Nif = new ValidatableObject<string>();
            Address = new ValidatableObject<string>();
            PostalCode = new ValidatableObject<string>();
            City = new ValidatableObject<string>();
            StateOrProvince = new ValidatableObject<string>();
            PhoneNumber = new ValidatableObject<string>();
            WebSite = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            // Spain is inserted up front and selected, so IsCountrySelected is already true even
            // if the country load later fails.
            CountriesView = new ObservableCollection<Country> { new Country { ISOCode = "ES", Name = "España" } };
            SelectedCountry = CountriesView.First();
            EnableControls = true;
            _enableControlsFromControl = true;
            // The backing field is written directly above, so its change notification is raised by
            // hand.
            RaisePropertyChanged(nameof(EnableControlsFromControl));
            AddValidations();
        }
       
        #region [ properties ]

        public ValidatableObject<string> Name { get; }
        public ValidatableObject<string> Nif { get; }
        public ValidatableObject<string> Address { get; }
        public ValidatableObject<string> PostalCode { get; }
        public ValidatableObject<string> City { get; }
        public ValidatableObject<string> StateOrProvince { get; }
        public ValidatableObject<string> PhoneNumber { get; }
        public ValidatableObject<string> WebSite { get; }
        public ValidatableObject<string> Email { get; }
        public ObservableCollection<Country> CountriesView
        {
            get
            {
                return _countriesView;
            }
            set
            {
                Set(nameof(CountriesView), ref _countriesView, value);
            }
        }

        public Country SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }
            set
            {
                Set(nameof(SelectedCountry), ref _selectedCountry, value);
            }
        }

        /// <summary>
        /// False when nothing is selected or when the selected entry's name is the placeholder text
        /// "Seleccionar Pais". With the seeded Spain entry selected it is true.
        /// </summary>
        public bool IsCountrySelected => _selectedCountry != null && !_selectedCountry.Name.Equals("Seleccionar Pais");

        public bool CountryLoadError
        {
            get
            {
                return _countryLoadError;
            }
            private set
            {
                _countryLoadError = value;
                RaisePropertyChanged(nameof(CountryLoadError));
            }
        }

        public bool EnableControlsFromControl => _enableControlsFromControl;

        /// <summary>
        /// Built on first read and cached, like the other commands in these view models.
        /// </summary>
        public ICommand RetryLoadCountryCommand => _retryLoadCountryCommand ?? (_retryLoadCountryCommand = new RelayCommand(RetryLoadCountryCommandExecuted));

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Reruns the whole of InitializeAsync, including the legacy prefill when a legacy license
        /// is present, and appends the fetched countries other than Spain to CountriesView.
        /// </summary>
        private async void RetryLoadCountryCommandExecuted()
        {
            await InitializeAsync();
        }

        /// <summary>
        /// Returns true only after the service call succeeds, and controls are then left disabled.
        /// On a validation failure or any caught exception it re-enables controls and returns
        /// false. Each exception type maps to its own dialog message, and only exceptions that
        /// reach the general handler are logged.
        /// </summary>
        public override async Task<bool> Complete()
        {
            if (Validate())
            {
                EnableControls = false;

                try
                {
                    // A legacy license switches to CompanyRegistered, which also carries the
                    // previous license code; otherwise a plain Company is sent. Both are filled by
                    // PreparaData through their shared CompanyBase.
                    if (_initService.HasLegacyLicense)
                    {
                        var companyRegistred = new CompanyRegistered();
                        PreparaData(companyRegistred);
                        companyRegistred.PreviousLicense = _initService.Legacy.LicenseCode;
                        await _companyService.AsPerson().AddRegisteredAsync(companyRegistred);
                    }
                    else
                    {
                        var company = new Company();
                        PreparaData(company);
                        await _companyService.AsPerson().AddAsync(company);
                    }

                    return true;
                }
                catch (LegacyLicenseLinkedException ex)
                {
                    // The specific license, HTTP and network exceptions must be caught before the
                    // general Exception handler, which is the only one that logs.
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.SIGNUP_COMPANY_LegacyLicenseLinkedException);
                }
                catch (LegacyLicenseException ex)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.SIGNUP_COMPANY_LegacyLicenseException);
                }
                catch (HttpRequestExceptionEx ex)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);
                }
                catch (NetworkException ex)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_Network_Message);
                }
                catch (Exception ex)
                {
                    LoggerService.Error(ex, nameof(CompanyViewModel) + " --> " + nameof(Complete));
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_General_Message);
                }
            }

            EnableControls = true;

            return false;
        }

        /// <summary>
        /// Copies the form values into the DTO. The selected country's ISO code fills both Country
        /// and CountryISOCode. CompanyId is a new Guid on every call, so each attempt of Complete
        /// sends a different id. SelectedCountry must not be null here, and OnValidate checks that
        /// through IsCountrySelected.
        /// </summary>
        private void PreparaData(CompanyBase company)
        {
            company.Name = Name.Value;
            company.City = City.Value;
            company.CompanyId = Guid.NewGuid();
            company.Country = SelectedCountry.ISOCode;
            company.CountryISOCode = SelectedCountry.ISOCode;
            company.WebUrl = WebSite.Value;
            company.Email = Email.Value;
            company.Phone = PhoneNumber.Value;
            company.PostalCode = PostalCode.Value;
            company.BusinessID = Nif.Value;
            company.StateOrProvince = StateOrProvince.Value;
            company.Street = Address.Value;
        }

        /// <summary>
        /// Each field is validated in its own statement so all their messages refresh. Folding
        /// these calls into the &amp;&amp; chain would stop at the first invalid field and leave
        /// the later fields' messages stale.
        /// </summary>
        protected override bool OnValidate()
        {
            Name.Validate();
            Nif.Validate();
            Address.Validate();
            PostalCode.Validate();
            City.Validate();
            StateOrProvince.Validate();
            PhoneNumber.Validate();
            WebSite.Validate();
            Email.Validate();

            // The country selection is checked here too, so a null or placeholder selection fails
            // the step even when every field passes.
            return Name.IsValid
                && Nif.IsValid
                && Address.IsValid
                && PostalCode.IsValid
                && City.IsValid
                && StateOrProvince.IsValid
                && PhoneNumber.IsValid
                && Email.IsValid
                && IsCountrySelected;
        }

        /// <summary>
        /// Only Name, Nif, Address, PostalCode, City and PhoneNumber receive rules here;
        /// StateOrProvince, WebSite and Email get none. For PostalCode and PhoneNumber the
        /// not-empty rule is added before the numeric rule.
        /// </summary>
        private void AddValidations()
        {
            Name.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_NameNullEmpty
            });
            Nif.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_NifNullEmpty
            });
            Address.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_AddressNullEmpty
            });
            PostalCode.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_PostalCodeNullEmpty
            });
            PostalCode.Validations.Add(new IsNumericRule
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_PostalCodeNumeric
            });
            City.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_CityNullEmpty
            });
            PhoneNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_PhoneNumberNullEmpty
            });
            PhoneNumber.Validations.Add(new IsNumericRule
            {
                ValidationMessage = Resources.Resources.SIGNUP_COMPANY_VALIDATIONS_PhoneNumberNumeric
            });
        }

        /// <summary>
        /// The legacy prefill runs before the country request. A null or empty list, a
        /// NetworkException or any other exception each set CountryLoadError, and only the last
        /// kind is logged. A successful load clears the flag, which matters when the retry command
        /// runs after an earlier failure.
        /// </summary>
        public override async Task InitializeAsync(object navigationData = null)
        {
            try
            {
                if (_initService.HasLegacyLicense)
                {
                    FillForm();
                }

                var countries = await _countryService.AsPerson().GetAsync();
                if (countries != null && countries.Count > 0)
                {
                    CountryLoadError = false;
                    // Spain is skipped because the constructor already added it. Other entries
                    // follow it in the order the service returns them.
                    foreach (var country in countries.Where(c => !c.ISOCode.Equals("ES")))
                    {
                        CountriesView.Add(country);
                    }
                }
                else
                {
                    CountryLoadError = true;
                }
                
            }
            catch (NetworkException)
            {
                CountryLoadError = true;
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, nameof(CompanyViewModel) + " --> " + nameof(InitializeAsync));
                CountryLoadError = true;
            }
        }

        /// <summary>
        /// Copies name, tax id, street, postal code, city, state and phone from the legacy license,
        /// leaving web site and email for the user. It then turns EnableControlsFromControl off and
        /// announces the change, since the field has no setter.
        /// </summary>
        private void FillForm()
        {
            Name.Value = _initService.Legacy.Name;
            Nif.Value = _initService.Legacy.BusinessID;
            Address.Value = _initService.Legacy.Street;
            PostalCode.Value = _initService.Legacy.PostalCode;
            City.Value = _initService.Legacy.City;
            StateOrProvince.Value = _initService.Legacy.StateOrProvince;
            PhoneNumber.Value = _initService.Legacy.Phone;
            _enableControlsFromControl = false;
            RaisePropertyChanged(nameof(EnableControlsFromControl));
        }
        #endregion
    }
}
