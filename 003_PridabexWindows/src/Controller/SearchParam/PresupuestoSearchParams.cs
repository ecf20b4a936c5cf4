/*
 * Holds budget search criteria: a customer chosen through a type-ahead search, a budget code and
 * an optional date range. Typing into SearchTextCustomer clears any chosen customer. Through an Rx
 * pipeline over this object's own PropertyChanged, the typed text then queries the service after a
 * pause and fills _clientes, which CustomersResult exposes as a view. Choosing a customer, through
 * the setter or the command, writes its name back into the search text without starting a new
 * search, and ClienteID reads that customer's id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
namespace Pridabex.Windows.Controller.SearchParam
{
    class PresupuestoSearchParams : Source.SearchParams
    {
        private List<ClienteFotoSearchResult> _clientes;
        private string _searchTextCustomer;
        private ClienteFotoSearchResult _selectedCustomer;
        private string _presupuestoCode;
        private IDisposable _observableCustomer;
        private DelegateCommand _selectedCustomerCommand;
        private DateTime? _fechaInicial;
        private DateTime? _fechaFinal;

        /// <summary>
        /// Pairs a search term with the rows the service returned for it, as produced by
        /// DoCustomerSearch.
        /// </summary>
        public struct CustomerSearchResult
        {
            public string SearchTerm { get; set; }
            public List<ClienteFotoSearchResult> Results { get; set; }
        }

        public PresupuestoSearchParams()
        {
            _clientes = new List<ClienteFotoSearchResult>();
            InitCustomerSearch();
        }

        public string SearchTextCustomer
        {
            get { return _searchTextCustomer; }
            set
            {
                // The selection is dropped before the new text is stored, so the notification
                // below fires with no customer chosen and passes the search pipeline's filter.
                // Setting the same text keeps the selection.
                if (_searchTextCustomer != value)
                    SelectedCustomer = null;
                _searchTextCustomer = value;
                OnPropertyChanged("SearchTextCustomer");
            }
        }

        public ClienteFotoSearchResult SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                _selectedCustomer = value;
                OnPropertyChanged("SelectedCustomer");
                OnPropertyChanged("ClienteID");

                if (_selectedCustomer != null)
                {
                    // The field is written directly instead of through SearchTextCustomer, so the
                    // chosen customer is not cleared again. Because SelectedCustomer is now set,
                    // the SearchTextCustomer notification is filtered out and starts no search.
                    _searchTextCustomer = String.Format("{0} {1}", _selectedCustomer.Nombre, _selectedCustomer.Apellidos);
                    OnPropertyChanged("SearchTextCustomer");
                }
            }
        }

        public ICommand SelectedCustomerCommand
        {
            get
            {
                if (_selectedCustomerCommand == null)
                    _selectedCustomerCommand = new DelegateCommand(SelectedCustomerCommandExecute);
                return _selectedCustomerCommand;
            }
        }

        private void SelectedCustomerCommandExecute(object obj)
        {
            // Any parameter other than RoutedPropertyChangedEventArgs<object> is ignored. A new
            // value that is not a ClienteFotoSearchResult clears the selection.
            var args = obj as RoutedPropertyChangedEventArgs<object>;
            if (args == null)
                return;

            var customer = args.NewValue as ClienteFotoSearchResult;
            if (customer != null)
                SelectedCustomer = customer;
            else
                SelectedCustomer = null;
        }

        public Guid ClienteID
        {
            get { return SelectedCustomer == null ? Guid.Empty : SelectedCustomer.ClienteID; }
        }

        public CollectionView CustomersResult
        {
            get
            {
                // Returns null while there are no results. List<T> raises no change events, so
                // readers learn of new contents only through the CustomersResult notification.
                if (_clientes.Count == 0) return null;
                return (CollectionView)CollectionViewSource.GetDefaultView(_clientes);
            }
        }

        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set
            {
                // Dates are cut to midnight. When both ends are set and out of order, the other
                // end moves by a day: with the end on day 5, setting the start to day 7 at 15:30
                // gives start day 7 at 00:00 and end day 8. If either end is null, no check is
                // made.
                _fechaInicial = value.HasValue ? value.Value.Date : value;
                if (_fechaInicial.HasValue && _fechaFinal.HasValue && _fechaInicial.Value > _fechaFinal.Value)
                {
                    _fechaFinal = _fechaInicial.Value.AddDays(1);
                    OnPropertyChanged("FechaFinal");
                }

                OnPropertyChanged("FechaInicial");
            }
        }

        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set
            {
                _fechaFinal = value.HasValue ? value.Value.Date : value;
                // Mirror rule for the end: an end before the start pulls the start to the day
                // before it.
                if (_fechaFinal.HasValue && _fechaInicial.HasValue && _fechaInicial.Value > _fechaFinal.Value)
                {
                    _fechaInicial = _fechaFinal.Value.AddDays(-1);
                    OnPropertyChanged("FechaInicial");
                }

                OnPropertyChanged("FechaFinal");
            }
        }

        public string PresupuestoCode
        {
            get { return _presupuestoCode; }
            set
            {
                _presupuestoCode = value;
                OnPropertyChanged("PresupuestoCode");
            }
        }

        private void InitCustomerSearch()
        {
            // Only SearchTextCustomer notifications raised while no customer is selected enter the
            // pipeline.
            var propertyChanged = Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    ev => PropertyChanged += ev,
                    ev => PropertyChanged -= ev)
                .Where(ev => ev.EventArgs.PropertyName == "SearchTextCustomer" && SelectedCustomer == null);

            // Throttle waits until 300 ms pass without another change, so a burst of typing yields
            // one value. The rest of the chain runs on the dispatcher captured when this method
            // runs. Results are cleared on every throttled change, before DistinctUntilChanged,
            // but a query runs only for a non-empty term that differs from the previous one.
            var input = propertyChanged
                .Throttle(TimeSpan.FromMilliseconds(300))
                .ObserveOn(DispatcherScheduler.Current)
                .Select(args => SearchTextCustomer)
                .Do(s =>
                {
                    _clientes.Clear();
                    OnPropertyChanged("CustomersResult");
                })
                .DistinctUntilChanged()
                .Where(s => s.Length > 0);

            // Query server
            Func<string, IObservable<CustomerSearchResult>>
                search = Observable.ToAsync<string, CustomerSearchResult>(DoCustomerSearch);

            // Observable.ToAsync runs DoCustomerSearch off the calling thread. TakeUntil(input)
            // drops a pending query's result as soon as the input chain yields another term, so a
            // slow answer for an older term is never shown.
            var ticker = input
                .SelectMany(searchTerm =>
                    search(searchTerm).TakeUntil(input), (searchTerm, result) => result);

            // Back on the dispatcher, the list is replaced with the rows of the latest result. The
            // subscription is kept in _observableCustomer.
            _observableCustomer = ticker.ObserveOn(DispatcherScheduler.Current).Subscribe(result =>
            {
                _clientes.Clear();
                result.Results.ForEach(item => _clientes.Add(item));
                OnPropertyChanged("CustomersResult");
            });
        }

        private CustomerSearchResult DoCustomerSearch(string term = "")
        {
            // Passes the term and 10 to Service.Venta.SearchCliente and returns the term together
            // with its rows.
            return new CustomerSearchResult { SearchTerm = term, Results = Service.Venta.SearchCliente(term, 10) };
        }

        protected override bool IsSearchProperty(string propertyName)
        {
            // Only these four names return true. SearchTextCustomer and SelectedCustomer do not,
            // but the SelectedCustomer setter also raises ClienteID, which does.
            if (propertyName == "ClienteID" ||
                propertyName == "PresupuestoCode" ||
                propertyName == "FechaInicial" ||
                propertyName == "FechaFinal")
                return true;

            return false;
        }
    }
}
