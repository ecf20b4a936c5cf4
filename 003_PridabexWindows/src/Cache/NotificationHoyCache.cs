/*
 * Holds four lists for a daily summary: today's appointments, upcoming ones, clients from
 * GetClientesByCumpleaños and products from GetStockMinProductos. Each list is reloaded on a
 * thread-pool thread. Every list doubles as its own lock: the workers lock it while refilling, and
 * the view getters register the same object with EnableCollectionSynchronization so bound WPF
 * views read under that lock. Views are created lazily on first read. After a reload, a worker
 * refreshes a view through TryDispatch only if that view already exists.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;

namespace Pridabex.Windows.Cache
{
    static class NotificationHoyCache
    {
        /// <summary>
        /// The lists are created before Init because the queued workers lock on them and fill them.
        /// The constructor returns before any data has arrived.
        /// </summary>
        static NotificationHoyCache()
        {
            _citasHoy = new List<Citas>();
            _proximaCitas = new List<Citas>();
            _cumplesHoy = new List<ClienteSearchResult>();
            _bajoStock = new List<StockProducto>();
            Init();
        }

        #region members
        static List<Citas> _citasHoy;
        static List<Citas> _proximaCitas;
        static List<ClienteSearchResult> _cumplesHoy;
        static List<StockProducto> _bajoStock;

        static CollectionView _citasHoyView;
        public static CollectionView CitasHoyView
        {
            get
            {
                if (_citasHoyView == null)
                {
                    // Registers the list itself as the lock object, matching the lock(_citasHoy)
                    // taken in InvalidateCitasHoy.
                    BindingOperations.EnableCollectionSynchronization(_citasHoy, _citasHoy);
                    _citasHoyView = (CollectionView)CollectionViewSource.GetDefaultView(_citasHoy);
                }

                return _citasHoyView;
            }
        }

        static CollectionView _proximaCitasView;
        public static CollectionView ProximaCitas
        {
            get
            {
                if (_proximaCitasView == null)
                {
                    BindingOperations.EnableCollectionSynchronization(_proximaCitas, _proximaCitas);
                    _proximaCitasView = (CollectionView)CollectionViewSource.GetDefaultView(_proximaCitas);
                }

                return _proximaCitasView;
            }
        }

        static CollectionView _cumplesHoyView;
        public static CollectionView CumpleañosHoyView
        {
            get
            {
                if (_cumplesHoyView == null)
                {
                    BindingOperations.EnableCollectionSynchronization(_cumplesHoy, _cumplesHoy);
                    _cumplesHoyView = (CollectionView)CollectionViewSource.GetDefaultView(_cumplesHoy);
                }

                return _cumplesHoyView;
            }
        }

        static CollectionView _bajoStockView;
        public static CollectionView BajoStockHoyView
        {
            get
            {
                if (_bajoStockView == null)
                {
                    BindingOperations.EnableCollectionSynchronization(_bajoStock, _bajoStock);
                    _bajoStockView = (CollectionView)CollectionViewSource.GetDefaultView(_bajoStock);
                }

                return _bajoStockView;
            }
        }
        #endregion

        public static void Init()
        {
            InvalidateCitasHoy();
            BuildCumpleañosList();
            BuildBajoStockList();
        }

        public static void InvalidateCitasHoy()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                var key = new EmpleadoRowKey() { EmpleadoID = Guid.Empty };
                // The range starts today and ends at tomorrow, or at Monday when tomorrow is
                // Sunday. On a Saturday, dtEnd becomes Monday, so Sunday and Monday entries both
                // count as upcoming.
                var dtStart = DateTime.Today;
                var dtEnd = dtStart.AddDays(1);
                if (dtEnd.DayOfWeek == DayOfWeek.Sunday)
                    dtEnd = dtEnd.AddDays(1);
                var eventArgs = Service.Centro.GetEntradasAgenda(key, dtStart, DateTimeHelper.EndOfRange(dtEnd));

                // Both lists are locked together, in this order, so neither view reads them
                // mid-refill.
                lock (_citasHoy)
                lock (_proximaCitas)
                {
                _citasHoy.Clear();
                _proximaCitas.Clear();
                eventArgs.ForEach(ar =>
                {
                    // Entries without a client are dropped. The rest are split by start date:
                    // today's go to _citasHoy and every later date to _proximaCitas.
                    if (!ar.ClienteID.HasValue)
                        return;

                    if(ar.FechaInicio.Date == dtStart.Date)
                        _citasHoy.Add(new Citas(ar));
                    else
                        _proximaCitas.Add(new Citas(ar));
                });
                }

                // Either existing view is enough to reach TryDispatch, and the callback then
                // refreshes each view that exists. If no view exists yet, a view made later reads
                // the current list contents.
                var view = _citasHoyView ?? _proximaCitasView;
                if (view != null)
                    view.TryDispatch(() =>
                    {
                        if (_citasHoyView != null)
                            _citasHoyView.Refresh();
                        if (_proximaCitasView != null)
                            _proximaCitasView.Refresh();
                    });
            });
        }

        public static void BuildCumpleañosList()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                var list = Service.Centro.GetClientesByCumpleaños();
                lock (_cumplesHoy)
                {
                _cumplesHoy.Clear();
                _cumplesHoy.AddRange(list);
                }

                // A refresh is needed only once the view exists, because a view created later
                // reads the list as it is then.
                if (_cumplesHoyView != null)
                _cumplesHoyView.TryDispatch(() =>
                {
                    _cumplesHoyView.Refresh();
                });
            });
        }

        public static void BuildBajoStockList()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                var list = Service.VentaHistory.GetStockMinProductos();
                // Follows the same pattern as BuildCumpleañosList: the data is fetched outside the
                // lock, and the contents are swapped inside it.
                lock (_bajoStock)
                {
                _bajoStock.Clear();
                _bajoStock.AddRange(list);
                }

                if (_bajoStockView != null)
                _bajoStockView.TryDispatch(() =>
                {
                    _bajoStockView.Refresh();
                });
            });
        }
    }
}
