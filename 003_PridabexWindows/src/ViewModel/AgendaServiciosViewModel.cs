/*
 * Edits the ordered list of services booked on one agenda entry. _servicios holds catalog search
 * results, and its first row is always a "nothing" placeholder with ServicioID 0. _serviciosAdded
 * holds the chosen services, seeded from the appointment. Name searches flow through an Rx
 * pipeline built on this object's own PropertyChanged event, and a one-off empty search fills the
 * list at start. Adding, deleting and reordering change _serviciosAdded and keep the summed
 * service and transition times in step by looking each service up in the catalog.
 * AcceptChangesCommand saves the list in its current order.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using ixsaNex.Pridabex.Biz;
using System.Threading;

namespace Pridabex.Windows.ViewModel
{
    class AgendaServiciosViewModel : ViewModelBase
    {
        #region Miembros
        private bool? _blnIsDialogClose;
        private readonly int _agendaID;
        private string _searchCodigo;
        private string _searchNombre;
        private TimeSpan _tiempoServicios;
        private TimeSpan _tiempoTransicion;

        /// <summary>
        /// Both lists are plain Lists with no change notification, so every change must be followed
        /// by a Refresh of the matching CollectionView.
        /// </summary>
        readonly List<ServicioFotoSearchResult> _servicios;
        readonly List<ServicioFotoSearchResult> _serviciosAdded;
        private CollectionView _serviciosView;
        private CollectionView _serviciosAddedView;
        private ICommand _addServiceCommand;
        private ICommand _deleteServiceCommand;
        private ICommand _keyEnterCommand;
        private ICommand _acceptChangesCommand;
        private ICommand _moveServiceUp;
        private ICommand _moveServiceDown;
        private AgendaRowKey _akey = new AgendaRowKey();
        private CatalogoService _cS = new CatalogoService();
        #endregion Miembros

        public AgendaServiciosViewModel(Source.PridabexAppointment app)
        {
            _agendaID = app.AgendaID;
            _servicios = new List<ServicioFotoSearchResult>();
            _serviciosAdded = new List<ServicioFotoSearchResult>();

            foreach (ixsaNex.Pridabex.Biz.Entity.AgendaServicio ser in app.Servicios)
            {
                // AgendaServicioID is copied from the appointment so AcceptChangesCommandExecute
                // can send it back with each row.
                _serviciosAdded.Add(new ServicioFotoSearchResult(){ServicioID = ser.ServicioID, Nombre = ser.Nombre, Pvp = ser.Pvp, AgendaServicioID = ser.AgendaServicioID});
            }

            // The time fields start at zero here, so the first accumulation gives the totals for
            // the seeded services.
            EstablecerTiempoServAdded();
            SearchServices();


            // Turns PropertyChanged into an observable and keeps only changes of SearchNombre, so
            // the search reacts to what the user types.
            var searchChange = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                ev => PropertyChanged += ev, ev => PropertyChanged -= ev)
                .Where(ev => ev.EventArgs.PropertyName == "SearchNombre");

            // Throttle emits only after 300 ms without further changes. Typing "cor" quickly
            // therefore triggers one search for "cor". DistinctUntilChanged then drops a term
            // equal to the previous one.
            IObservable<string> input = searchChange
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Select(args => SearchNombre)
                .DistinctUntilChanged();

            // ToAsync wraps DoSearch so each search runs off the UI thread and yields one
            // SearchResult.
            Func<string, IObservable<SearchResult>> search = Observable.ToAsync<string, SearchResult>(DoSearch);

            // TakeUntil(input) drops a search still running when a newer term arrives, so slow
            // older results cannot overwrite newer ones. ObserveOn moves list updates onto the
            // dispatcher captured in the constructor.
            input.SelectMany(searchTerm => search(searchTerm).TakeUntil(input), (searchTerm, result) => result).
                ObserveOn(DispatcherScheduler.Current).Subscribe(result =>
                {
                    _servicios.Clear();
                    result.Results.ForEach(item => _servicios.Add(item));
                    // The view exists only after ServiciosView has been read. Before that, the
                    // list is filled and later picked up when the view is created.
                    if (_serviciosView != null)
                        _serviciosView.Refresh();
                });
        }

        /// <summary>
        /// Pairs the searched term with its results so the pipeline passes both as one value.
        /// </summary>
        public struct SearchResult
        {
            public string SearchTerm { get; set; }
            public List<ServicioFotoSearchResult> Results { get; set; }
        }

        #region Propiedades
        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }
        public string SearchCodigo
        {
            get { return _searchCodigo; }
            set
            {
                _searchCodigo = value;
                OnPropertyChanged("SearchCodigo");
            }
        }
        public string SearchNombre
        {
            get { return _searchNombre; }
            set
            {
                _searchNombre = value;
                OnPropertyChanged("SearchNombre");
            }
        }

        public TimeSpan TiempoServicios
        {
            get { return _tiempoServicios; }
            set
            {
                _tiempoServicios = value;
                OnPropertyChanged("TiempoServicios");
                OnPropertyChanged("TiempoTotalServAdded");
            }
        }
        public TimeSpan TiempoTransicion
        {
            get { return _tiempoTransicion; }
            set
            {
                _tiempoTransicion = value;
                OnPropertyChanged("TiempoTransicion");
                OnPropertyChanged("TiempoTotalServAdded");
            }
        }

        /// <summary>
        /// Computed on read. Both setters above raise its notification, because it has no field of
        /// its own.
        /// </summary>
        public TimeSpan TiempoTotalServAdded
        {
            get { return TiempoServicios + TiempoTransicion; }            
        }
        public CollectionView ServiciosView
        {
            get
            {
                // Lazily creates the default view over _servicios. Code elsewhere checks
                // _serviciosView for null because it may not exist yet.
                return _serviciosView ?? (_serviciosView = CollectionViewSource.GetDefaultView(_servicios) as CollectionView);
            }
        }
        public CollectionView ServiciosAddedView
        {
            get
            {
                return _serviciosAddedView ?? (_serviciosAddedView = CollectionViewSource.GetDefaultView(_serviciosAdded) as CollectionView);
            }
        }
        #endregion Propiedades

        #region Metodos

        /// <summary>
        /// Fills the result list at start, since the Rx pipeline only runs after SearchNombre
        /// changes. The dispatcher is captured before queuing because Dispatcher.CurrentDispatcher
        /// on the pool thread would return that thread's own dispatcher.
        /// </summary>
        private void SearchServices()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(o =>
            {
                // Waits 500 ms and then searches with an empty term. The list update and the
                // view refresh are dispatched to the UI thread.
                Thread.Sleep(500);
                SearchResult searchResult = DoSearch();
                dispatcher.BeginInvoke(new Action(() =>
                {
                    _servicios.Clear();
                    searchResult.Results.ForEach(item => _servicios.Add(item));
                    if (_serviciosView != null)
                        _serviciosView.Refresh();
                }));
            });
        }

        /// <summary>
        /// Searches by name only, passing null as the code. It inserts the placeholder at index 0
        /// with ServicioID 0, which AddServiceCommandExecute treats as "no service".
        /// </summary>
        private SearchResult DoSearch(string term = "")
        {
            var result = new SearchResult()
            {
                SearchTerm = term,
                Results = Service.Catalogo.SearchServicioFoto(null, term, string.Empty, string.Empty, string.Empty)
            };
            result.Results.Insert(0, new ServicioFotoSearchResult(){Nombre = TextResources.Nothing, ServicioID = 0});
            return result;
        }
        #endregion Metodos

        #region Comandos
        public ICommand KeyEnterCommand
        {
            get { return _keyEnterCommand ?? (_keyEnterCommand = new DelegateCommand(this.AddServiceDirectCommandExceute)); }
        }
        private void AddServiceDirectCommandExceute()
        {
            long codServ = 0;
            // Text that is not a number shows ErrorCodServicio. A numeric code with no match shows
            // ErrorNoServicioCodigo. When several match, the first one is added without checking
            // whether it is already in the list.
            if (Int64.TryParse(_searchCodigo, out codServ))
            {
                List<ServicioFotoSearchResult> servicios = Service.Catalogo.SearchServicioFoto(codServ, string.Empty, string.Empty, string.Empty, string.Empty);  
                if (servicios != null && servicios.Count>0)
                {
                    _serviciosAdded.Add(servicios[0]);
                    if (_serviciosAddedView != null)
                        _serviciosAddedView.Refresh();

                    // EstablecerTiempoServAdded adds onto the current totals, so both totals are
                    // reset first. Without this reset, every existing service would be counted
                    // twice.
                    TiempoServicios = new TimeSpan(0, 0, 0);
                    TiempoTransicion = new TimeSpan(0, 0, 0);

                    EstablecerTiempoServAdded();

                    // Clearing the code field leaves it ready for the next code to be entered.
                    SearchCodigo = string.Empty;
                }
                else
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorNoServicioCodigo, "Pridabex");
                }
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorCodServicio, "Pridabex");
            }
        }
        public ICommand AddServiceCommand
        {
            get { return _addServiceCommand ?? (_addServiceCommand = new DelegateCommand(AddServiceCommandExecute)); }
        }
        private void AddServiceCommandExecute()
        {
            // Takes the row selected in the results view. No selection, or the placeholder with ID
            // 0, does nothing, and a service already added (same ServicioID) is not added again.
            ServicioFotoSearchResult servicio = (ServicioFotoSearchResult)_serviciosView.CurrentItem;
            if (servicio == null || servicio.ServicioID == 0) 
                return;

            var existe = _serviciosAdded.FirstOrDefault(i => i.ServicioID == servicio.ServicioID);
            if (existe == null)
            {
                _serviciosAdded.Add(servicio);
                if (_serviciosAddedView != null)
                    _serviciosAddedView.Refresh();

                TiempoServicios = new TimeSpan(0, 0, 0);
                TiempoTransicion = new TimeSpan(0, 0, 0);
                

                EstablecerTiempoServAdded();
            }
        }
        public ICommand DeleteServiceCommand
        {
            get { return _deleteServiceCommand ?? (_deleteServiceCommand = new DelegateCommand(DeleteServiceCommandExecute)); }
        }
        private void DeleteServiceCommandExecute(object param)
        {
            // Only a boxed long passes this check. An int or a string parameter returns without
            // doing anything.
            if (param == null || (!(param is long)))
                return;

            long servID = 0;
            try
            {
                servID = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
                servID = 0;
            }

            ServicioFotoSearchResult servicio = _serviciosAdded.FirstOrDefault(i => i.ServicioID == servID);
            // Deletes only after the user answers Yes to a prompt that names the service.
            if (servicio != null && MessageBoxPridaBex.Show(String.Format(TextResources.QuestionDeleteServicio, servicio.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Question)== System.Windows.MessageBoxResult.Yes)
            {
                _serviciosAdded.Remove(servicio);

                _akey.AgendaID = _agendaID;

                ServicioRow servicioRel = _cS.GetServicio(new ServicioRowKey {ServicioID = servicio.ServicioID});
                // Subtracts this service's share instead of recomputing the totals. The same
                // defaults as EstablecerTiempoServAdded apply: 5 minutes if TiempoMedio is null
                // and zero if TiempoTransicion is null. For example, a TiempoMedio of 00:30 takes
                // 30 minutes off.
                TiempoServicios = TiempoServicios - (servicioRel.TiempoMedio != null ? servicioRel.TiempoMedio.Value.TimeOfDay : new TimeSpan(0, 5, 0));
                TiempoTransicion = TiempoTransicion - ((servicioRel.TiempoTransicion == null) ? new TimeSpan(0, 0, 0) : servicioRel.TiempoTransicion.Value.TimeOfDay);

                _serviciosAddedView.Refresh();
            }
        }
        public ICommand MoveServiceUpCommand
        {
            get { return _moveServiceUp ?? (_moveServiceUp = new DelegateCommand(MoveServiceUpCommandExecute)); }
        }
        private void MoveServiceUpCommandExecute(object param)
        {
            if (param == null || (!(param is long)))
                return;

            long servID = 0;
            try
            {
                servID = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
                servID = 0;
            }

            // The selected service is moved one place earlier. For the first item, pos 0 gives
            // prevPos -1, so nothing moves. An ID not in the list gives IndexOf -1 and prevPos -2,
            // which also leaves the list unchanged.
            ServicioFotoSearchResult servicio = _serviciosAdded.FirstOrDefault(i => i.ServicioID == servID);

            int pos = _serviciosAdded.IndexOf(servicio);

            int prevPos = pos - 1;

            if (prevPos >= 0)
            {
                _serviciosAdded.RemoveAt(pos);
                _serviciosAdded.Insert(prevPos, servicio);

                if (_serviciosAddedView != null)
                    _serviciosAddedView.Dispatch(() => _serviciosAddedView.Refresh());
            }
        }
        public ICommand MoveServiceDownCommand
        {
            get { return _moveServiceDown ?? (_moveServiceDown = new DelegateCommand(MoveServiceDownCommandExecute)); }
        }
        private void MoveServiceDownCommandExecute(object param)
        {
            if (param == null || (!(param is long)))
                return;

            long servID = 0;
            try
            {
                servID = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
                servID = 0;
            }

            ServicioFotoSearchResult servicio = _serviciosAdded.FirstOrDefault(i => i.ServicioID == servID);

            int pos = _serviciosAdded.IndexOf(servicio);

            // For the last item, nextPos equals Count, so it stays where it is. Otherwise the item
            // is removed and reinserted one index later.
            int nextPos = pos + 1;

            if (nextPos < _serviciosAdded.Count)
            {
                _serviciosAdded.RemoveAt(pos);
                _serviciosAdded.Insert(nextPos, servicio);

                if (_serviciosAddedView != null)
                    _serviciosAddedView.Dispatch(() => _serviciosAddedView.Refresh());
            }
        }
        public ICommand AcceptChangesCommand
        {
            get { return _acceptChangesCommand ?? (_acceptChangesCommand = new DelegateCommand(this.AcceptChangesCommandExecute)); }
        }
        /// <summary>
        /// The rows are sent in list order, so the up and down moves decide the saved order. The
        /// dialog then closes with IsDialogClose set to false.
        /// </summary>
        private void AcceptChangesCommandExecute()
        {
            _akey.AgendaID = _agendaID;
            List<AgendaServiciosRow> serviciosAgenda = new List<AgendaServiciosRow>();
            foreach (ServicioFotoSearchResult servicio in _serviciosAdded)
            {
                serviciosAgenda.Add(new AgendaServiciosRow { AgendaID = _agendaID, ServicioID = servicio.ServicioID, AgendaServicioID = servicio.AgendaServicioID });
            }
            Service.Centro.UpdateEntradaAgenda(_akey, serviciosAgenda);

            IsDialogClose = false;
        }
        #endregion Comandos

        /// <summary>
        /// Adds each service's TiempoMedio and TiempoTransicion to the running totals, using
        /// TimeOfDay as the duration. A missing TiempoMedio counts as 5 minutes and a missing
        /// transition as zero. For example, services of 30 min with a 10 min transition and of no
        /// time with no transition give 35 + 10 = 45 in total.
        /// </summary>
        private void EstablecerTiempoServAdded()
        {
            foreach (ServicioFotoSearchResult servicio in _serviciosAdded)
            {
                ServicioRow servicioRel = _cS.GetServicio(new ServicioRowKey { ServicioID = servicio.ServicioID });

                this.TiempoServicios = TiempoServicios + (servicioRel.TiempoMedio != null ? servicioRel.TiempoMedio.Value.TimeOfDay : new TimeSpan(0, 5, 0));
                this.TiempoTransicion = TiempoTransicion + ((servicioRel.TiempoTransicion == null) ? new TimeSpan(0, 0, 0) : servicioRel.TiempoTransicion.Value.TimeOfDay);
            }
        }


    }
}
