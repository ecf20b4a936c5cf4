using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using Pridabex.API.Common.Store.DTO;
using Pridabex.API.Common.Store.Services;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Extensions;

namespace Pridabex.Services.Client.ViewModel.Store
{
    /// <summary>
    /// Lists past orders for a chosen period. Each option keeps the later bound in Start and the
    /// earlier one in End, and GetAsync is always called with the earlier date first.
    /// </summary>
    class PurchasedHistoryViewModel : ViewModelBase, ITitle
    {
        IOrderHistory                               _orderHistory;
        ICatalog                                    _catalog;
        private ObservableCollection<OrderHistory>  _ordersHistory;
        private ObservableCollection<PurchasedHistorysource> _historySelectOptions;
        private PurchasedHistorysource              _historySelectedOption;
        private bool                                _existOrdersHistory;
        private bool                                _showRetryButton;
        private bool                                _isBusyMoreOrders;
        private string                              _messageError;
        private string                              _iconError;
        private DateTime                            _dateFrom;
        private DateTime                            _dateTo;

        private ICommand _retryCommand;

        /// <summary>
        /// Clase que representa las opciones de ordenes historicas que se pueden mostrar en la vista en el combobox.
        /// </summary>
        public class PurchasedHistorysource
        {
            public string   Description { get; set; }
            public DateTime Start       { get; set; }
            public DateTime End         { get; set; }
        }




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderHistory"></param>
        /// <param name="catalog"></param>
        public PurchasedHistoryViewModel(   IOrderHistory orderHistory,
                                            ICatalog catalog)
        {
            _orderHistory = orderHistory;
            _catalog = catalog;

            // _dateFrom is today and _dateTo is three months earlier. LoadDataAsync passes them as
            // (_dateTo, _dateFrom), so the earlier date goes first.
            _dateFrom = DateTime.Now.Date;
            _dateTo   = _dateFrom.AddMonths(-3);

            this.OrdersHistory = new ObservableCollection<OrderHistory>();

            // This selects the first option, whose setter starts a 30-day fetch from the
            // constructor, separate from the three-month load in InitializeAsync. Each result is
            // applied when its request completes.
            this.LoadHistoryOptions();

            // Starts true so the no-orders state is not shown before the first load returns.
            this.ExistOrdersHistory = true;
        }

        /// <summary>
        /// Load the data source ComboBox DateRange.
        /// </summary>
        private void LoadHistoryOptions()
        {
            var hOptions = new List<PurchasedHistorysource>();

            // Start is today at midnight. End is one millisecond before the day 30 days back, so
            // that whole earliest day is included: for day D, End is 23:59:59.999 on day D−31.
            hOptions.Add(new PurchasedHistorysource()
            {
                Description = "último mes",
                Start = DateTime.Now.Date,         
                End = DateTime.Now.Date.AddDays(-30).AddMilliseconds(-1)    
            });

            hOptions.Add(new PurchasedHistorysource()
            {
                Description = "últimos 3 meses",
                Start = DateTime.Now.Date,         
                End = DateTime.Now.Date.AddMonths(-3).AddMilliseconds(-1)  
            });

            hOptions.Add(new PurchasedHistorysource()
            {
                Description = "últimos 6 meses",
                Start = DateTime.Now.Date,        
                End = DateTime.Now.Date.AddMonths(-6).AddMilliseconds(-1)  
            });


            // Four yearly options, for y = 0 to 3: the current year and the three before it.
            var options = Enumerable.Range(0, 4).Select(y =>
            {
                return new PurchasedHistorysource()
                {
                    Description = DateTime.Now.Date.AddYears(-y).Year.ToString(),
                    Start = new DateTime(DateTime.Now.Year, 12, 31).AddYears(-y).AddDays(1).AddMilliseconds(-1),
                    End = new DateTime(DateTime.Now.Date.AddYears(-y).Year, 1, 1)
                };
            });

            hOptions.AddRange(options);

            this.HistorySelectOptions = new ObservableCollection<PurchasedHistorysource>(hOptions);
            // Setting the selection through the property starts a reload.
            this.HistorySelectedOption = hOptions.FirstOrDefault();
        }


        /// <summary>
        /// Obtiene o establece la Colección de ordenes al cliente.
        /// </summary>
        public ObservableCollection<OrderHistory> OrdersHistory
        {
            get { return _ordersHistory; }
            set
            {
                _ordersHistory = value;
                RaisePropertyChanged("OrdersHistory");
            }
        }

        /// <summary>
        /// ComboBox datasource
        /// </summary>
        public ObservableCollection<PurchasedHistorysource> HistorySelectOptions
        {
            get { return _historySelectOptions; }
            set
            {
                _historySelectOptions = value;
                Set("HistorySelectOptions", ref _historySelectOptions, value);
            }
        }

        /// <summary>
        /// Selection item on combobox.
        /// </summary>
        public PurchasedHistorysource HistorySelectedOption
        {
            get { return _historySelectedOption; }
            set
            {
                _historySelectedOption = value;
                // The reload is not awaited, so quick successive selections can overlap. Their
                // results land in whatever order the requests complete.
                ReLoadFromSelectedHistory(value);
                RaisePropertyChanged("HistorySelectedOption");
            }
        }


        /// <summary>
        /// Funcion que recarga el historico de ordenes.
        /// </summary>
        /// <param name="value"></param>
        private async void ReLoadFromSelectedHistory(PurchasedHistorysource value)
        {
            await ReLoadHistory(value);
        }

        /// <summary>
        /// Reload the history orders
        /// </summary>
        private async Task ReLoadHistory(PurchasedHistorysource value)
        {
            try
            {
                IsBusyMoreOrders = true;

                // End is the older date of the option, so it goes first.
                IList<OrderHistory> orderHistory = await _orderHistory.GetAsync(value.End, value.Start);
                {
                    // A null result keeps the previous list on screen, while ExistOrdersHistory
                    // below still becomes false.
                    if (orderHistory != null)
                    {
                        // The existing collection is refilled in place, unlike LoadDataAsync,
                        // which replaces it.
                        OrdersHistory.Clear();
                        foreach (var order in orderHistory)
                        {
                            OrdersHistory.Add(order);
                        }
                    }
                } 
                ExistOrdersHistory = orderHistory != null && orderHistory.Count > 0 ;

                // recargamos el control datarangeselector
                RaisePropertyChanged("RangeDate");
            }
            catch (HttpRequestExceptionEx ex)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.STORE_PurchasedHistory_Title, Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);
            }
            catch (NetworkException ex)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.STORE_PurchasedHistory_Title, Resources.Resources.EXCEPTION_Network_Message);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, "PurchasedHistoryViewModel --> OnShowMoreOrdersCommandExecuted");
                await DialogService.ShowErrorAsync(Resources.Resources.STORE_PurchasedHistory_Title, Resources.Resources.EXCEPTION_General_Message);
            }
            finally
            {
                IsBusyMoreOrders = false;
            }
        }

        /// <summary>
        /// Determina si existen ordenes para el cliente.
        /// </summary>
        public  bool ExistOrdersHistory
        {
            get { return _existOrdersHistory; }
            private set
            {
                _existOrdersHistory = value;
                RaisePropertyChanged("ExistOrdersHistory");
            }
        }


        /// <summary>
        /// Rango de fechas a mostrar en la vista: actualmente por defecto la fecha de hoy y menos tres meses.
        /// </summary>
        public string RangeDate => $"{_dateFrom.ToShortDateString()} - {_dateTo.ToShortDateString()}";

        /// <summary>
        /// Obtiene o establece si se desea mostrar en pantalla el botón de recargar.
        /// </summary>
        /// <remarks>
        /// Si hay un problema de acceso a datos mostramos el botón y mensaje.
        /// </remarks>
        public bool ShowRetryButton
        {
            get { return _showRetryButton; }
            private set
            {
                _showRetryButton = value;
                RaisePropertyChanged("ShowRetryButton");
            }
        }
        /// <summary>
        ///  Obtiene o establece el mensaje de error Local.
        /// </summary>
        public string MessageError
        {
            get { return _messageError; }
            private set
            {
                _messageError = value;
                RaisePropertyChanged("MessageError");
            }
        }

        /// <summary>
        ///  Obtiene o establece el icono de error a mostrar.
        /// </summary>
        public string IconError
        {
            get { return _iconError; }
            private set
            {
                _iconError = value;
                RaisePropertyChanged("IconError");
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title => Resources.Resources.STORE_PurchasedHistory_Title;
        
        /// <summary>
        /// Obtiene o establece si se ha clickado en "show more orders".
        /// </summary>
        public bool IsBusyMoreOrders
        {
            get { return _isBusyMoreOrders; }
            set
            {
                _isBusyMoreOrders = value;

                RaisePropertyChanged("IsBusyMoreOrders");
            }
        }

        #region Commands
        /// <summary>
        /// Comando que recarga la lista de pedidos en caso de error de conexion.
        /// </summary>
        public ICommand RetryCommand =>
                        _retryCommand ??
                       (_retryCommand = new RelayCommand(OnRetryCommandExecuted));

        /// <summary>
        /// Ejecuccion del comando Retry para recargar los datos de los historicos de pedidos
        /// </summary>
        private async void OnRetryCommandExecuted()
        {
            await this.LoadDataAsync();
        }
        #endregion


        /// <summary>
        /// Este metodo lo llamamos en el OnIntialized de la pantalla
        /// </summary>
        /// <param name="navigationData">data nevagiation</param>
        public override async Task InitializeAsync(object navigationData)
        {
            await LoadDataAsync();
        }


        /// <summary>
        /// Load initial data
        /// </summary>
        private async Task LoadDataAsync()
        {
            // Hidden before each attempt so that a successful retry clears the earlier error
            // state.
            this.ShowRetryButton = false;
            
            this.IsBusy = true;

            try
            {
                //Extraccion del historico de ordenes hechas por el cliente(por defecto los tres ultimos meses).
                IList<OrderHistory> oh = await _orderHistory.GetAsync(_dateTo, _dateFrom);
                // A null result keeps the current collection, and the count below reflects it.
                if(oh != null)
                {
                    this.OrdersHistory = new ObservableCollection<OrderHistory>(oh);
                }

                ExistOrdersHistory = this.OrdersHistory.Count > 0;
            }
            catch (ServiceAuthenticationException)
            {
                // A rejected session returns the user to login as the new navigation root.
                await NavigationService.NavigateAsRootAsync<LoginViewModel>(true);
            }
            catch (HttpRequestExceptionEx ex)
            {
                // Server and network failures are shown inline with a retry button rather than a
                // dialog. The icon paths are relative to the view.
                this.ShowRetryButton = true;
                this.IconError       = "../../Resources/Img/ic_noServer.png";
                this.MessageError    = Pridabex.Services.Client.Resources.Resources.EXCEPTION_HttpRequest_Ex_Message;
            }
            catch (NetworkException ex)
            {
                this.ShowRetryButton = true;
                this.IconError       = "../../Resources/Img/ic_noWifi.png";
                this.MessageError    = Pridabex.Services.Client.Resources.Resources.EXCEPTION_Network_Message;
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, "PurchasedHistoryViewModel --> LoadDataAsync");
                await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
    }
}
