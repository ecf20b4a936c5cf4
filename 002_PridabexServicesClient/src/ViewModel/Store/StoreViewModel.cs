/*
 * InitializeAsync fills Companies and picks the account's company, and setting SelectedCompany
 * reloads Products with that company's prices. Adding a bill recipient goes through a form whose
 * callback, OnNewCompanyBill, appends and selects a company-less entry. Buy hands that recipient
 * to the bucket and moves on to payment. Load errors from both paths end in ShowErrorAsync.
 */
using GalaSoft.MvvmLight.Command;
using Pridabex.API.Common.Organization.Services;
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pridabex.Services.Client.ViewModel.Store
{
    /// <summary>
    /// Store screen: the catalogue with the company's taxes, the bucket of chosen products, and
    /// who the bill goes to (the signed-in company or another one added with AddCompanyBill). Buy
    /// prepares the order and goes on to payment.
    /// </summary>
    class StoreViewModel : ViewModelBase, ITitle
    {
        private readonly ICatalog _catalogService;
        private readonly ICompany _companyService;
        private readonly ICurrentAccountService _accService;

        private ObservableCollection<ProductTax> _products;
        private CompaniesCustomerDataResolved _selectedCompany;
        private CustomerData _newCustumerBill;
        private ICommand _addCompanyBillCommand;
        private ICommand _buyCommand;

        public StoreViewModel(ICatalog catalogService, ICompany companyService, IOrder orderService, ICurrentAccountService accService)
        {
            _catalogService = catalogService;
            _companyService = companyService.AsPerson();
            _accService = accService;
            // The bucket shares the account and order services and lives as long as this view
            // model.
            Bucket = new ProductsBucketViewModel(accService, orderService);
            Companies = new ObservableCollection<CompaniesCustomerDataResolved>();
            Products = new ObservableCollection<ProductTax>();
        }

        public string Title => Resources.Resources.STORE_Store_Title;

        public ProductsBucketViewModel Bucket { get; }

        public ObservableCollection<CompaniesCustomerDataResolved> Companies { get; }

        public ObservableCollection<ProductTax> Products
        {
            get => _products;
            private set => Set(ref _products, value);
        }

        /// <summary>
        /// The company billed; choosing another one reloads the prices with its taxes.
        /// </summary>
        public CompaniesCustomerDataResolved SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                // Set returns true only on a real change, so choosing the same company again does
                // not reload. Null clears the selection but leaves the old Products. The load
                // catches its own errors, so the discarded task is not awaited.
                if (Set(ref _selectedCompany, value) && value != null)
                    _ = LoadProductsAsync();
            }
        }

        public bool IsNewCustomerBill => _newCustumerBill != null;

        public CustomerData NewCustumerBill => _newCustumerBill;

        /// <summary>
        /// Built on first read and then reused.
        /// </summary>
        public ICommand AddCompanyBillCommand => _addCompanyBillCommand ?? (_addCompanyBillCommand = new RelayCommand(OnAddCompanyBillCommandExecuted));

        public ICommand BuyCommand => _buyCommand ?? (_buyCommand = new RelayCommand(OnBuyCommandExecuted));

        private async void OnAddCompanyBillCommandExecuted()
        {
            // OnNewCompanyBill is handed over as the callback that receives the new customer's
            // data.
            await NavigationService.NavigateToAsync<AddCompanyBillViewModel>(new AddCompanyBill(OnNewCompanyBill));
        }

        private void OnNewCompanyBill(CustomerData customer)
        {
            _newCustumerBill = customer;
            // The entry has no Company, only customer data, so LoadProductsAsync prices it by
            // country and postal code when its CompanyId is Guid.Empty. Each call adds one more
            // entry, while _newCustumerBill keeps only the latest.
            var resolved = new CompaniesCustomerDataResolved(null, customer);
            Companies.Add(resolved);
            SelectedCompany = resolved;
            // Both properties read the field directly, so the view learns of the change only
            // through these notifications.
            RaisePropertyChanged(nameof(IsNewCustomerBill));
            RaisePropertyChanged(nameof(NewCustumerBill));
        }

        private async void OnBuyCommandExecuted()
        {
            // An empty bucket makes Buy do nothing.
            if (!Bucket.ProductsInBucket)
                return;

            // When a listed company is billed, _newCustumerBill is null.
            Bucket.PrepareOrder(_newCustumerBill);
            // This view model itself is passed as the navigation data.
            await NavigationService.NavigateToAsync<PaymentViewModel>(this);
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            try
            {
                var companies = await _companyService.GetAsync();
                // A null result is treated as no companies.
                foreach (var company in companies ?? Enumerable.Empty<Company>())
                    Companies.Add(new CompaniesCustomerDataResolved(company, null));

                // Prefers the account's company, then the first one. An empty list yields null, so
                // no products are loaded. The setter starts the product load.
                SelectedCompany = Companies.FirstOrDefault(c => c.CompanyId == _accService.Company.CompanyId) ?? Companies.FirstOrDefault();
            }
            catch (Exception ex)
            {
                await ShowErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadProductsAsync()
        {
            try
            {
                // A Guid.Empty id means no stored company, so the catalogue is asked by country
                // and postal code instead.
                var products = _selectedCompany.CompanyId != Guid.Empty
                    ? await _catalogService.GetProductsAsync(_selectedCompany.CompanyId)
                    : await _catalogService.GetProductsAsync(_selectedCompany.Country, _selectedCompany.PostalCode);
                // The whole collection is replaced so the Products setter notifies the view; null
                // becomes an empty list.
                Products = new ObservableCollection<ProductTax>(products ?? Enumerable.Empty<ProductTax>());
            }
            catch (Exception ex)
            {
                await ShowErrorAsync(ex);
            }
        }

        private Task ShowErrorAsync(Exception ex)
        {
            // Network and HTTP failures get their own message and are not logged; any other
            // exception is logged and shows the general message.
            if (ex is NetworkException)
                return DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_Network_Message);
            if (ex is HttpRequestExceptionEx)
                return DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);

            LoggerService.Error(ex, "StoreViewModel --> " + nameof(InitializeAsync));
            return DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
        }
    }
}
