/*
 * Payment page of the store flow. It receives the StoreViewModel as navigation data, shows its
 * product bucket with the bucket buttons hidden, and lets the user choose a payment method before
 * the order is submitted. If the order service returns a payment gateway URL, a title message is
 * sent and an embedded browser is shown at that URL. Otherwise the view goes straight to
 * PostPaymentViewModel, passing this view model. Cancelling hides the browser and resets the
 * method, and finishing also goes to the post-payment page. CompaniesCustomerDataResolved gives a
 * registered company and a typed-in billing customer the same read-only shape.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using Pridabex.Services.Client.ViewModel.Messages;
using Pridabex.Services.Client.Resources;
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.Service.Abstract;

namespace Pridabex.Services.Client.ViewModel.Store
{
    class PaymentViewModel : ViewModelBase, ITitle
    {
        #region private members
        private ICatalog _catalogService;
        private readonly IMessenger _msgService;
        private ICurrentAccountService _accService;
        private readonly IOrder _orderService;
        private ProductsBucketViewModel _bucket;
        private PaymentMethod _paymentMethod;
        private bool _isBrowserVisible;
        private string _urlToNavigate;
        private string _purchasedComments;
        private StoreViewModel _storeData;
        private ICommand _purchasedCommand;
        private ICommand _choosePaymentMethodCommand;
        private ICommand _cancelPurchaseCommand;
        private ICommand _finishPurchaseCommand; 
        #endregion

        #region properties
        public ProductsBucketViewModel Bucket => _bucket;
        public bool IsBrowserVisible
        {
            get { return _isBrowserVisible; }
            private set
            {
                Set(() => IsBrowserVisible, ref _isBrowserVisible, value);
            }
        }
        public string UrlToNavigate
        {
            get { return _urlToNavigate; }
            private set { Set(() => UrlToNavigate, ref _urlToNavigate, value); }
        }
        /// <summary>
        /// This and the next two customer properties read through _storeData, so they are valid
        /// only after InitializeAsync has run.
        /// </summary>
        public bool IsNewCustomerBill => _storeData.IsNewCustomerBill;

        public string PurchasedComments
        {
            get { return _purchasedComments; }
            set { Set(() => PurchasedComments, ref _purchasedComments, value); }
        }
        public Pridabex.API.Common.Store.DTO.CustomerData NewCustumerBill => _storeData.NewCustumerBill;
        public CompaniesCustomerDataResolved SelectedCompany => _storeData.SelectedCompany;


        public string Title => Resources.Resources.STORE_Payment_Title;
        public PaymentMethod PaymentMethod => _paymentMethod;

        #endregion

        #region commands
        /// <summary>
        /// The view passes an integer: 1 selects credit card, 2 selects PayPal, and anything else
        /// resets to Undefined.
        /// </summary>
        public ICommand ChoosePaymentMethodCommand => _choosePaymentMethodCommand ?? (_choosePaymentMethodCommand = new RelayCommand<int>(OnChoosePaymentMethodCommandExecuted));

        public ICommand PurchasedCommand => _purchasedCommand ?? (_purchasedCommand = new RelayCommand<int>(OnPurchasedCommandCommandExecuted));

        public ICommand CancelPurchaseCommand => _cancelPurchaseCommand ?? (_cancelPurchaseCommand = new RelayCommand(OnCancelPurchaseCommandCommandExecuted));

        public ICommand FinishPurchaseCommand => _finishPurchaseCommand ?? (_finishPurchaseCommand = new RelayCommand(OnFinishPurchaseCommandCommandExecuted));

        private async void OnPurchasedCommandCommandExecuted(int obj)
        {
            // No order is sent until a method is chosen.
            if (_paymentMethod == PaymentMethod.Undefined)
            {
                await DialogService.ShowErrorAsync(Title, Resources.Resources.PAYMENT_NotDefinedMethod_Message);
                return;
            }
            try
            {
                IsBusy = true;
                // The chosen method is written onto the bucket's order before it is sent. The
                // returned order number is stored back on that same order.
                _bucket.Order.PaymentMethod = _paymentMethod;
                var orderInfo = await _orderService.AddAsync(_bucket.Order);
                // A null result does nothing except clear the busy flag in finally.
                if(orderInfo != null)
                {
                    _bucket.Order.OrderNumber = orderInfo.OrderNumber;
                    // A non-empty gateway URL keeps the user on this page with the browser until
                    // the Finish or Cancel command runs.
                    if (!string.IsNullOrEmpty(orderInfo.PaymentGatewayUrl))
                    {
                        // If no messenger was injected, the title message is skipped.
                        _msgService?.Send(new TitleMessage(Resources.Resources.STORE_Payment_OnPaypalTitle));
                        IsBrowserVisible = true;
                        UrlToNavigate = orderInfo.PaymentGatewayUrl;                        
                    }
                    else
                    {
                        await NavigationService.NavigateToAsync<PostPaymentViewModel>(this);
                    }
                }
            }
            catch(HttpRequestExceptionEx)
            {
                await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);
            }
            catch(NetworkException)
            {
                await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_Network_Message);
            }
            catch (System.Exception e)
            {
                LoggerService.Error(e, "PaymentViewModel --> OnPurchasedCommandCommandExecuted");
                await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Hides the browser and resets the method to Undefined, so a new method must be chosen
        /// before the purchase command sends another order.
        /// </summary>
        void OnCancelPurchaseCommandCommandExecuted()
        {
            IsBrowserVisible = false;
            _paymentMethod = PaymentMethod.Undefined;
            RaisePropertyChanged(() => PaymentMethod);
        }

        async void OnFinishPurchaseCommandCommandExecuted()
        {
            await NavigationService.NavigateToAsync<PostPaymentViewModel>(this);
        }

        void OnChoosePaymentMethodCommandExecuted(int parm)
        {
            switch (parm)
            {
                case 1:
                    _paymentMethod = PaymentMethod.CreditCard;
                    break;
                case 2:
                    _paymentMethod = PaymentMethod.PayPal;
                    break;
                default:
                    _paymentMethod = PaymentMethod.Undefined;
                    break;
            }

            // The property has no setter, so the change is raised by hand after the field is
            // written.
            RaisePropertyChanged(() => PaymentMethod);
        }
        #endregion

        #region constructors
        public PaymentViewModel(ICatalog catalogService, ICurrentAccountService accService, 
            IOrder orderService, IMessenger msgService)
        {
            _catalogService = catalogService;
            _accService = accService;
            _orderService = orderService;
            _msgService = msgService;
            // Starting as Undefined blocks the purchase command until the user picks a method.
            _paymentMethod = PaymentMethod.Undefined;
        } 
        #endregion

        /// <summary>
        /// Expects the StoreViewModel as navigation data. Hiding the bucket buttons makes the
        /// reused bucket read-only on this page, and Bucket is raised because its backing field was
        /// just replaced.
        /// </summary>
        public override Task InitializeAsync(object ProdBucketViewModel)
        {
            _storeData = ProdBucketViewModel as StoreViewModel;
            _bucket = _storeData.Bucket;
            _bucket.AreButtonsVisible = false;
            RaisePropertyChanged(() => Bucket);
            return base.InitializeAsync(ProdBucketViewModel);
        }
    }

    /// <summary>
    /// Presents one address shape from either an organization Company or a store CustomerData. When
    /// the company is non-null, every value comes from it; otherwise each value comes from the
    /// customer.
    /// </summary>
    public class CompaniesCustomerDataResolved
    {
        private Pridabex.API.Common.Store.DTO.CustomerData _customer;
        private Pridabex.API.Common.Organization.DTO.Company _company;

        public CompaniesCustomerDataResolved(Pridabex.API.Common.Organization.DTO.Company company, Pridabex.API.Common.Store.DTO.CustomerData customerData)
        {
            _company = company;
            _customer = customerData;
        }

        public System.Guid CompanyId => _company != null ? _company.CompanyId : _customer.CompanyId;

        public string BussinessId => _company != null ? _company.BusinessID : _customer.BusinessId;

        public string Name => _company != null ? _company.Name : _customer.Name;

        public string Street => _company != null ? _company.Street : _customer.Street;

        public string City => _company != null ? _company.City : _customer.City;

        /// <summary>
        /// A company supplies its Country value, while a customer supplies its CountryCode, so the
        /// content differs with the source.
        /// </summary>
        public string Country => _company != null ? _company.Country : _customer.CountryCode;

        public string StateOrProvince => _company != null ? _company.StateOrProvince : _customer.StateOrProvince;

        public string PostalCode => _company != null ? _company.PostalCode : _customer.PostalCode;

        public string Phone => _company != null ? _company.Phone : _customer.Phone;

        public string Email => _company != null ? _company.Email : _customer.Email;
    }
}
