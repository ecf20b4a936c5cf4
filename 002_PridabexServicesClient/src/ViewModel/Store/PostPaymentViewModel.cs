using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.ViewModel.Base;

namespace Pridabex.Services.Client.ViewModel.Store
{
    /// <summary>
    /// After payment this shows the basket. For PayPal it polls the order until it is PAID before
    /// the OK button is enabled.
    /// </summary>
    class PostPaymentViewModel : CancellableViewModel, ITitle, IOverWriteGoBack
    {
        /// <summary>
        /// Tiempo de espera de la llamada para comprobar si ha cambiado el estado del pedido actual.
        /// Actualmente de 4 segundos.
        /// </summary>
        private static readonly TimeSpan DELAY_TO_CHECK = new TimeSpan(0, 0, 4);

        /// <summary>
        /// Tiempo máximo de espera de la llamada para comprobar si ha cambiado el estado del pedido actual.
        /// Actualmente de 2 minutos.
        /// </summary>
        private static readonly TimeSpan MAX_WAIT_FOR    = new TimeSpan(0, 2, 0);

        private readonly IOrder             _orderService;
        private ProductsBucketViewModel     _bucket;
        private Order                       _order;
        private PaymentViewModel            _storeData;
        private ICommand                    _oKCommand;
        private Boolean                     _okChecking;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="orderService"></param>
        public PostPaymentViewModel(IOrder orderService)
        {
            _orderService        = orderService;
        }

        #region Public properties

        /// <summary>
        /// Obtiene el cesto de productos de la compra.
        /// </summary>
        public ProductsBucketViewModel Bucket => _bucket;


        /// <summary>
        /// Indica si la factura será a nombre de un cliente específico diferente a la cuenta acturl de conexión.
        /// </summary>
        public Boolean IsNewCustomerBill => _storeData.IsNewCustomerBill;
        /// <summary>
        /// Nuevos datos de la factura a emitir.
        /// </summary>
        public CustomerData NewCustumerBill => _storeData.NewCustumerBill;

        /// <summary>
        /// Empresa seleccionada para la facturación.
        /// </summary>
        public CompaniesCustomerDataResolved SelectedCompany => _storeData.SelectedCompany;

        /// <summary>
        /// Título a mostrar en la pantalla en función del método de pago seleccionado.
        /// </summary>
        public String Title
        {
            get
            {
                if (PaymentMethod != PaymentMethod.BANK_TRANSFERS)
                {
                    return Resources.Resources.STORE_POSTPAYMENT_Paypal_Title;
                }
                return Resources.Resources.STORE_POSTPAYMENT_WireTransfer_Title;
            }
        }


        /// <summary>
        /// Método de pago seleccionado para la compra.
        /// </summary>
        public PaymentMethod PaymentMethod => _order.PaymentMethod;


        /// <summary>
        /// Indica si el botón OK de la pantalla debe estar visible.
        /// </summary>
        public Boolean OkChecking
        {
            get { return _okChecking; }
            private set { Set("OkChecking", ref _okChecking, value); }
        }


        #endregion


        #region Commands

        /// <summary>
        /// Obtiene el comando que responde a la confirmación de la información de la respuesta.
        /// </summary>
        public ICommand OkCommand =>    _oKCommand ??
                                       (_oKCommand = new RelayCommand(OkCommandExecuted));

        /// <summary>
        /// Click sobre el botón OK.
        /// </summary>
        private async void OkCommandExecuted()
        {
            await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
        }
        #endregion


        /// <summary>
        /// Método de inicialización de la vista. 
        /// </summary>
        /// <param name="data"></param>
        public override Task InitializeAsync(Object data)
        {
            // The navigation data must be a PaymentViewModel whose Bucket.Order is set, because
            // the lines below dereference both.
            _storeData  = data as PaymentViewModel;

            _bucket     = _storeData.Bucket;
            // This hides the buttons on the shared bucket instance, the same one PaymentViewModel
            // holds.
            _bucket.AreButtonsVisible = false;

            _order      = _storeData.Bucket.Order;
            this.RaisePropertyChanged("Bucket");

            if (_order.PaymentMethod == PaymentMethod.PAYPAL)
            {
                OkChecking = false;
                // Runs on the thread pool without being awaited, so InitializeAsync returns at
                // once. CheckOrderStatus reports its own failures.
                Task.Run(async () =>
                {
                    await CheckOrderStatus();
                });
            }
            else
            {
                // Other payment methods are not polled; OK is available immediately.
                OkChecking = true;
            }
                
            return base.InitializeAsync(data);
        }

        /// <summary>
        /// Función que se llama en un hilo aparte y espera a que se haya pagado el pedido.
        /// </summary>
        private async Task CheckOrderStatus()
        {
            this.IsBusy = true;
            try
            {
                try
                {
                    // false means the time ran out without the order reaching PAID. The user is
                    // told, but OK is still enabled.
                    if(! await WaitForOrderStatusUpdate(_order.OrderNumber, CancellationToken))
                    {
                        await DialogService.ShowErrorAsync(Title, Resources.Resources.POSTPAYMENT_ELAPSEDWAITTIME);
                    }
                    OkChecking  = true;
                }
                catch(Exception)
                {
                    // Cancellation reaches here as an exception; no dialog is shown if the user
                    // cancelled. OkChecking stays false after any failure.
                    if(! IsCanceled)
                    {
                        await DialogService.ShowErrorAsync(Title, Resources.Resources.POSTPAYMENT_ErrorUpdateStateMessage);
                    }
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }


       
        /// <summary>
        /// corutine que espera a que el estado del pedido se actualize
        /// </summary>
        /// <param name="orderNumber">order id</param>
        public async Task<Boolean> WaitForOrderStatusUpdate(String orderNumber, CancellationToken ct)
        {
            // The deadline follows the local clock, so changing the system time moves it.
            var waitUntil = DateTime.Now.Add(MAX_WAIT_FOR);
            Boolean exit = false;
            while (!exit)
            {
                // Checked only before each call, so a call started just before the deadline can
                // still end in true.
                if(DateTime.Now > waitUntil)
                {
                    return false;
                }

                if(ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }

                try
                {
                    // A NetworkException keeps polling; any other exception ends the wait and is
                    // rethrown to the caller.
                    var po = await _orderService.GetInfoAsync(orderNumber);

                    exit   = po.Status == OrderStatus.PAID;

                }
                catch(NetworkException)
                {
                    // Seguimos.
                }
                catch(Exception)
                {
                    // Problema general, finalizamos.
                    throw;
                }

                if (!exit)
                {
                    // Task.Delay is not given the token, so a cancel during the wait is only seen
                    // on the next pass.
                    if(ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }
                    await Task.Delay(DELAY_TO_CHECK);
                }
            }
            return true;
        }

        public override async Task<Boolean> QueryToCancel()
        {
            // Already cancelled: there is no second prompt.
            if(IsCanceled)
            {
                return false;
            }
            // Once OkChecking is true, leaving needs no confirmation.
            if ((IsCanceled && OkChecking) || OkChecking)
            {
                return true;
            }
            // Preguntamos si realmente se quiere cancelar la petición, el botón estará deshabilitado en muchas ocasiones.
            var cancel = await DialogService.ShowMessageAsync(Title, Resources.Resources.POSTPAYMENT_GobackMessage, MessageDialogStyle.AffirmativeAndNegative);
            // Only an explicit Negative answer keeps the user on this screen.
            if(cancel == MessageDialogResult.Negative)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Going back always lands on the dashboard as the new root, whatever the polling state.
        /// </summary>
        public async Task NavigateBackAsync()
        {
            // Si nos piden volver hacia atrás, casi seguro obviaremos cualquier posible error y directamente volverrmos a la pantalla principal.
            await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
        }
    }
}
