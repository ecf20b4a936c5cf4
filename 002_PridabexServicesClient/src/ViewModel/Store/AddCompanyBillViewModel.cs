/*
 * Collects billing company details in validatable fields, validates them and builds a
 * CustomerData. That object is handed back through the AddCompanyBill callback received as
 * navigation data, and the view then navigates back. The country list starts with one fixed "ES"
 * entry that is preselected. LoadCountries appends the service's countries, skipping that ISO code
 * so it is not listed twice. Load failures set CountryLoadError, and RetryLoadCountryCommand loads
 * again.
 */
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.ViewModel.Base;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Validations;
using System;
using System.Threading.Tasks;
using Pridabex.API.Common.Store.DTO;
using System.Linq;
using Pridabex.Services.Client.ConnectedService.Extensions;

namespace Pridabex.Services.Client.ViewModel.Store
{
    class AddCompanyBillViewModel : ValidableViewModel, ITitle
    {
        private AddCompanyBill _newCompanyCallBack;
        private readonly ICompany _companyService;
        private readonly ICountry _countryService;
        private ObservableCollection<Country> _countriesView;
        private ICommand _retryLoadCountryCommand;
        private ICommand _addNewCompanyBillCommand;
        private Country _selectedCountry;
        private CustomerData _newCompany;
        private bool _countryLoadError;

        public AddCompanyBillViewModel(ICompany companyService, ICountry countryService)
        {
            _companyService = companyService;
            _countryService = countryService;
            Name = new ValidatableObject<string>();
            Nif = new ValidatableObject<string>();
            Address = new ValidatableObject<string>();
            PostalCode = new ValidatableObject<string>();
            City = new ValidatableObject<string>();
            StateOrProvince = new ValidatableObject<string>();
            PhoneNumber = new ValidatableObject<string>();
            WebSite = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            CountriesView = new ObservableCollection<Country>();
            // The fixed entry is inserted first and selected, so a country is selected even when
            // loading fails.
            CountriesView.Add(new Country { ISOCode = "ES", Name = "España" });
            SelectedCountry = CountriesView.First();
            AddValidations();
        }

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
            get { return _countriesView; }
            set
            {
                _countriesView = value;
                Set(() => CountriesView, ref _countriesView, value);
            }
        }
        public Country SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                _selectedCountry = value;
                Set(() => SelectedCountry, ref _selectedCountry, value);
            }
        }
        /// <summary>
        /// A null selection, or a country named with the placeholder text, counts as no country.
        /// OnValidate needs this to be true.
        /// </summary>
        public bool IsCountrySelected => _selectedCountry != null && !_selectedCountry.Name.Equals("Seleccionar Pais");
        public bool CountryLoadError
        {
            get { return _countryLoadError; }
            private set
            {
                _countryLoadError = value;
                RaisePropertyChanged(() => CountryLoadError);
            }
        }
        #region Titles
        public string Title => Resources.Resources.STORE_AddCompanyBill_Title;
        #endregion
        #region Commands
        public ICommand RetryLoadCountryCommand => _retryLoadCountryCommand ?? (_retryLoadCountryCommand = new RelayCommand(RetryLoadCountryCommandExecuted));

        private async void RetryLoadCountryCommandExecuted()
        {
            await LoadCountries();
        }

        public ICommand AddNewCompanyBillCommand => _addNewCompanyBillCommand ?? (_addNewCompanyBillCommand = new RelayCommand(AddNewCompanyBillCommandExecuted));

        /// <summary>
        /// The callback fires and the view navigates back only when validation passed and a
        /// customer object was built.
        /// </summary>
        private async void AddNewCompanyBillCommandExecuted()
        {
            if (await Complete() && _newCompany != null)
            {
                _newCompanyCallBack.ExecuteCallBack(_newCompany);
                await NavigationService.NavigateBackAsync();
            }
        }

        #endregion

        #region helper Methods

        /// <summary>
        /// The work is synchronous and wrapped in a completed Task. On success it builds a customer
        /// with an empty CompanyId and BusinessId. Nif, WebSite and Email are validated but not
        /// copied into the result. On failure the result is false and any earlier _newCompany is
        /// kept.
        /// </summary>
        public Task<bool> Complete()
        {
            if (Validate())
            {
                _newCompany = new CustomerData
                {
                    CompanyId = Guid.Empty,
                    BusinessId = string.Empty,
                    Name = Name.Value,
                    Street = Address.Value,
                    City = City.Value,
                    CountryCode = SelectedCountry.ISOCode,
                    StateOrProvince = StateOrProvince.Value,
                    PostalCode = PostalCode.Value,
                    Phone = PhoneNumber.Value,
                };
                return Task.FromResult(true);
            }
            else
            {
                return Task.FromResult(false);
            }        
        }
        /// <summary>
        /// Every field is validated before the results are combined, so all fields refresh their
        /// errors rather than stopping at the first invalid one. WebSite is validated but its
        /// IsValid is not part of the result.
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
            return Name.IsValid && Nif.IsValid && Address.IsValid && PostalCode.IsValid
                && City.IsValid && StateOrProvince.IsValid && PhoneNumber.IsValid && Email.IsValid
                && IsCountrySelected;
        }
        /// <summary>
        /// PostalCode and PhoneNumber must be both non-empty and numeric. Nif only needs to be
        /// non-empty. StateOrProvince, WebSite and Email get no rules here.
        /// </summary>
        private void AddValidations()
        {
            Name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir un nombre" });
            Nif.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir un nif" });
            Address.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir una dirección" });
            PostalCode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir un codigo postal" });
            PostalCode.Validations.Add(new IsNumericRule { ValidationMessage = "Debe introducir un codigo postal" });
            City.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir el nombre de una ciudad" });
            PhoneNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Debe introducir un número telefonico" });
            PhoneNumber.Validations.Add(new IsNumericRule { ValidationMessage = "Debe introducir un número telefonico" });
        }
        #endregion
        public override async Task InitializeAsync(object navigationData)
        {
            // Without an AddCompanyBill wrapper, the view navigates back, but execution continues
            // afterwards and countries are still loaded.
            _newCompanyCallBack = navigationData as AddCompanyBill;
            if (_newCompanyCallBack == null)
            {
                await NavigationService.NavigateBackAsync();
            }
            await LoadCountries();
        }

        private async Task LoadCountries()
        {
            try
            {
                IsBusy = true;
                var countries = await _countryService.AsPerson().GetAsync();
                // A null or empty list from the service is treated as a load error.
                if (countries != null && countries.Count > 0)
                {
                    CountryLoadError = false;
                    // Countries are appended to the existing collection without clearing it, and
                    // the fixed "ES" entry already in the list is skipped.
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
            catch (Exception e)
            {
                LoggerService.Error(e, "AddCompanyBillViewModel --> LoadCountries");
                CountryLoadError = true;
            }
            finally
            {
                // Cleared on every path, including failures.
                IsBusy = false;
            }
        }
    }
}
