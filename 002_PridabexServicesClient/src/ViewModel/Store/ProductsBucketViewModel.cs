using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.Service.Abstract;

namespace Pridabex.Services.Client.ViewModel.Store
{
    /// <summary>
    /// Holds the basket as one ProductTax per unit bought. SubTotal, Imp and Total have no backing
    /// fields and are recomputed on every read, so every basket change must be followed by
    /// NotifyAllProperties for the view to refresh.
    /// </summary>
    class ProductsBucketViewModel : ViewModelBase
    {
        private readonly IOrder                     _orderService;
        private readonly ICatalog                   _catalogService;
        private readonly ICurrentAccountService     _accService;
        private ObservableCollection<ProductTax>    _productsBucket;
        private Order                               _orderPending;
        private IList<ProductTax>                   _proTax;

        private ICommand _deleteProductFromBucketCommand;
        private ICommand _addProductToBucketCommand;
        private ICommand _deleteOrderFromBucketCommand;

        public ProductsBucketViewModel(ICurrentAccountService accService, IOrder orderService)
        {
            _accService         = accService;
            _orderService       = orderService;
            _productsBucket     = new ObservableCollection<ProductTax>();
            AreButtonsVisible   = true;
        }

        public ProductsBucketViewModel( Order orderPending, ICatalog catalogService, ICurrentAccountService accService,
                                        IList<ProductTax> proTax, IOrder orderService, bool fromPaymentPage=false)
        {
            _accService         = accService;
            _orderService       = orderService;
            _catalogService     = catalogService;
            _orderPending       = orderPending;
            _proTax             = proTax;

            // Each order line is matched to the first catalogue entry with the same SKU. A line with
            // no matching entry keeps its own name. Name and Description come from the entry, SKU
            // and price from the line.
            var itemsTaxed =    (from line in _orderPending.Lines
                                let p = _proTax?.FirstOrDefault(x => Equals(x.SKU, line.ProductSKU))
                                select new ProductTax
                                {
                                   Name        = p != null ? p.Name : line.ProductName,
                                   Description = p?.Description,
                                   SKU         = line.ProductSKU,
                                   UnitPrice   = line.UnitPrice,
                                   TaxPercent  = _orderPending.TaxPercent
                                }).ToList();

            this.ProductsBucket = new ObservableCollection<ProductTax>(itemsTaxed);

            // The basket's buttons are hidden when it is shown from the payment page.
            AreButtonsVisible = !fromPaymentPage;

            // Force the references to the properties that are calculated each time the bucket changes.
            NotifyAllProperties();
        }


        #region Public properties

        /// <summary>
        /// Basket of products
        /// </summary>
        public ObservableCollection<ProductTax> ProductsBucket
        {
            get { return _productsBucket; }
            private set
            {
                _productsBucket = value;
                RaisePropertyChanged("ProductsBucket");
            }
        }

        /// <summary>
        /// Indicates basket subtotal.
        /// </summary>
        public decimal SubTotal => CalculateSubTotal();
        
        /// <summary>
        /// Indicates the tax amount
        /// </summary>
        public decimal Imp
        {
            get
            {
                if(_productsBucket == null || _productsBucket.Count == 0) return decimal.Zero;
                // Tax is derived as rounded Total minus SubTotal, not from the rate directly.
                // Example: SubTotal 50.00 at 21% gives Total 60.50 and Imp 10.50.
                return Convert.ToDecimal(Math.Round((Total - SubTotal), 2));
            }
        }

        /// <summary>
        /// Basket total including taxes
        /// </summary>
        public decimal Total
        {
            get
            {
                if (_productsBucket == null || _productsBucket.Count==0) return decimal.Zero;

                // The rate comes from the first item only, so every item is treated as sharing it.
                // Example: TaxPercent 21 gives a factor of 1.21.
                var taxValue = ( decimal.One + (Convert.ToDecimal(_productsBucket.FirstOrDefault().TaxPercent) / 100M) ) * SubTotal;

                // Math.Round on a decimal rounds midpoints to even by default, so 10.125 becomes
                // 10.12 and 10.135 becomes 10.14.
                var total = Math.Round( taxValue, 2);

                // A zero or negative amount, such as one from negative unit prices, is reported as
                // zero.
                if (total <= decimal.Zero) return decimal.Zero;

                return total;
            }
        }

        /// <summary>
        /// Indicates if the buttons on the bucket will be visible.
        /// </summary>
        public bool AreButtonsVisible { get; set; }

        /// <summary>
        /// Indicates if there are products in bucket
        /// This Properties is modified when AddProductToBucketCommand or DeleteProductFromBucketCommand was executed.
        /// </summary>
        public bool ProductsInBucket => _productsBucket.Count > 0;

        #endregion


        #region Private methods

        /// <summary>
        /// Calculates the total amount lines of the order
        /// </summary>
        private Decimal CalculateSubTotal()
        {
            // new Decimal() is zero, which is what a null or empty basket returns.
            Decimal subTotal = new Decimal();

            if (_productsBucket != null)
            {
                // Single-item shortcut; it gives the same result as the Sum below.
                if (_productsBucket.Count == 1) return _productsBucket.FirstOrDefault().UnitPrice;

                if (_productsBucket.Count > 0) subTotal = _productsBucket.Sum(b => b.UnitPrice);
            }
            return subTotal;
        }
        #endregion


        #region Public properties

        /// <summary>
        /// Obtiene o establece la lista de productos con impuestos del carrito de produtos.
        /// </summary>
        public IList<ProductTax> ProdTax
        {
            get { return _proTax; }
            private set
            {
                _proTax = value;
            }
        }

        public Order Order { get; private set; }
        #endregion


        #region Commands

        /// <summary>
        /// Add products to bucket
        /// </summary>
        public ICommand AddProductToBucketCommand =>
                        _addProductToBucketCommand ??
                        (_addProductToBucketCommand = new RelayCommand<ProductTax>(AddProductToBucketCommandExecute));

        /// <summary>
        /// Delete products to bucket
        /// </summary>
        public ICommand DeleteProductFromBucketCommand =>
                        _deleteProductFromBucketCommand ??
                        (_deleteProductFromBucketCommand = new RelayCommand<ProductTax>(DeleteProductFromBucketCommandExecute));

        /// <summary>
        /// Delete the order and empty the bucket
        /// </summary>
        public ICommand DeleteOrderFromBucketCommand =>
                        _deleteOrderFromBucketCommand ??
                        (_deleteOrderFromBucketCommand = new RelayCommand(DeleteOrderFromBucketCommandExecute));

        /// <summary>
        /// Cancel the Order if Exist.
        /// </summary>
        private async void DeleteOrderFromBucketCommandExecute()
        {
            if (Order != null)
            {
                if (!string.IsNullOrEmpty(Order?.OrderNumber))
                {
                    // If CancelAsync throws, the lines below are skipped and the basket keeps its
                    // items.
                    try
                    {
                        await _orderService.CancelAsync(Order.OrderNumber);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Order = new Order();
                }
            }
            // The collection is replaced rather than cleared so that ProductsBucket raises its
            // change and bound lists rebind.
            ProductsBucket = new ObservableCollection<ProductTax>();
            NotifyAllProperties();
        }

        /// <summary>
        /// AddProductToBucketCommand
        /// </summary>
        /// <param name="product">Product to add to bucket</param>
        private void AddProductToBucketCommandExecute(ProductTax product)
        {
            if (_productsBucket == null) _productsBucket = new ObservableCollection<ProductTax>();

            // The same product may be added several times; each addition becomes its own order
            // line with quantity 1.
            _productsBucket.Add(product);
            NotifyAllProperties();
        }

        /// <summary>
        /// DeleteProductFromBucketCommand
        /// </summary>
        /// <param name="productToDelete">Product to delete from bucket</param>
        private void DeleteProductFromBucketCommandExecute(ProductTax productToDelete)
        {
            // Remove drops only the first item equal to the argument.
            if(productToDelete != null) ProductsBucket.Remove(productToDelete);
            
            NotifyAllProperties();
        }
        #endregion

        /// <summary>
        /// Reload the bucket items
        /// </summary>
        public void ReloadBucket(IList<ProductTax> products)
        {
            // reload the new bucket
            if (products != null)
            {
                // A null list leaves the current basket untouched.
                this.ProductsBucket = new ObservableCollection<ProductTax>(products);
                NotifyAllProperties();
            }
        }


        /// <summary>
        /// Create the order with the products and taxes indicated.
        /// </summary>
        public Order PrepareOrder(CustomerData newCustomerToBill)
        {
            // The existing Order is reused, so repeated calls update the same instance and keep
            // fields not set here, such as OrderNumber.
            if (Order == null) Order = new Order();

            // A customer from the pending order takes precedence. Otherwise, and for BillTo when
            // no separate billing customer is given, the customer is built from the current
            // account's company.
            Order.Customer = _orderPending != null && _orderPending.Customer != null ? _orderPending.Customer : PrepareCustomer();
            Order.BillTo = newCustomerToBill != null ? newCustomerToBill : PrepareCustomer();

            Order.BaseAmount = this.SubTotal;
            // Without a pending order the basket must not be empty, because the rate is read from
            // its first item.
            Order.TaxPercent = _orderPending != null ? _orderPending.TaxPercent : _productsBucket.FirstOrDefault().TaxPercent;
            // The amounts come from the same computed properties the view displays, so the order
            // matches what the user saw.
            Order.TaxAmount  = this.Imp;
            Order.Total      = this.Total;

            Order.Lines      = PrepareLines();

            return Order;
        }

        /// <summary>
        /// Produce las lignas a partir del cesto de productos seleccionados.
        /// </summary>
        private List<OrderLine> PrepareLines()
        {
            // Each basket item becomes one line with quantity 1; repeated products are not merged.
            return
                ProductsBucket.Select(b => new OrderLine()
                {
                    ProductName = b.Name,
                    ProductSKU = b.SKU,
                    Quantity = 1d,
                    UnitPrice = b.UnitPrice
                }).ToList();
       }


        /// <summary>
        /// Prepara el cliente.
        /// </summary>
        private CustomerData PrepareCustomer()
        {
            var customer = new CustomerData()
            {
                CompanyId = _accService.Company.CompanyId,
                BusinessId = _accService.Company.BusinessID,
                Name = _accService.Company.Name,
                Street = _accService.Company.Street,
                City = _accService.Company.City,
                CountryCode = _accService.Company.CountryISOCode,
                StateOrProvince = _accService.Company.StateOrProvince,
                PostalCode = _accService.Company.PostalCode,
                Phone = _accService.Company.Phone,
                Email = _accService.Company.Email
            };
            return customer;
        }
        

        /// <summary>
        /// Notify all properties
        /// </summary>
        private void NotifyAllProperties()
        {
            // Keep this list in step with the computed properties. They refresh in the view only
            // through these notifications.
            RaisePropertyChanged("ProductsInBucket");
            RaisePropertyChanged("SubTotal");
            RaisePropertyChanged("Imp");
            RaisePropertyChanged("Total");
        }
    }
}
