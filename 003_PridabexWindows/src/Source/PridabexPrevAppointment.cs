/*
 * View model holding the selected appointment client's appointments from the past year. Loading
 * begins only when an appointment is set and ShowPrevAppointment has been set to true. The query
 * runs on a thread-pool thread and its result is applied on the dispatcher captured in DoLoad.
 * _loadId counts loads: changing Appointment increments it, so a result from an earlier load is
 * dropped when it arrives.
 */
using ixsaNex.Pridabex.Biz.Entity;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;

namespace Pridabex.Windows.Source
{
    public class PridabexPrevAppointment : ViewModelBase
    {
        PridabexAppointment _appointment;
        bool _loaded;
        bool _loading;
        /// <summary>
        /// Last value given to ShowPrevAppointment.
        /// </summary>
        bool _showed;
        int _loadId;
        List<ProximasCitasRow> _prevAppointments;
        CollectionView _prevAppointmentsView;

        public PridabexPrevAppointment()
        {
            _prevAppointments = new List<ProximasCitasRow>();
            _loaded = false;
            _loading = false;
        }

        public PridabexAppointment Appointment
        {
            get { return _appointment; }
            set
            {
                // Re-assigning the same appointment does not reload.
                if (value == _appointment) return;

                // Marks the data as not loaded, invalidates any pending load and empties the list
                // before a new load.
                _loaded = false;
                _loadId++;
                Loading = false;

                _appointment = value;
                _prevAppointments.Clear();
                _prevAppointmentsView?.Dispatch(() => { _prevAppointmentsView.Refresh(); });

                if (_appointment != null && _showed)
                {
                    DoLoad();
                }

                OnPropertyChanged("Appointment");
            }
        }

        public bool Loading
        {
            get { return _loading; }
            private set
            {
                _loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public CollectionView PrevAppointments
        {
            get
            {
                if (_prevAppointmentsView == null)
                    _prevAppointmentsView = (CollectionView)CollectionViewSource.GetDefaultView(_prevAppointments);

                return _prevAppointmentsView;
            }
        }

        public bool ShowPrevAppointment
        {
            set
            {
                _showed = value;

                // Setting false only records the state.
                if (value && !_loaded && !_loading)
                {
                    DoLoad();
                }
            }
        }

        private void DoLoad()
        {
            // With no client or the "varios" client there is nothing to query, so the list stays
            // empty and is marked loaded.
            if (_appointment == null || _appointment.ClienteID == null || Source.Base.Const.IsClienteVarios((Guid)_appointment.ClienteID))
            {
                _loaded = true;
                return;
            }

            Loading = true;
            int loadId = ++_loadId;
            Guid clienteId = (Guid)_appointment.ClienteID;
            // Captured on the calling thread so that the result is applied back on that thread.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            // The query runs on a pool thread. Loading is reset on the UI thread when it ends.
            ThreadPool.QueueUserWorkItem(
            a =>
            {

                //Obtener citas del cliente
                List<ProximasCitasRow> list = new List<ProximasCitasRow>();

                ClienteRowKey cliente = new ClienteRowKey { ClienteID = clienteId };
                try
                {
                    // Covers the same day one year ago through today.
                    list = Service.Centro.CitasByCliente(cliente, DateTime.Today.AddYears(-1), DateTime.Today);
                }
                catch (Exception)
                {
                    // On failure Loading is still reset, but _loaded stays false, so the next
                    // ShowPrevAppointment = true retries.
                    list = null;
                }

                dispatcher.BeginInvoke((Action)(() =>
                {
                    // A result from a superseded load is discarded. The Appointment setter has
                    // already reset Loading.
                    if (loadId != _loadId) return;
                    Loading = false;
                    if (list == null) return;

                    // The list is cleared and refilled in place, because PrevAppointments wraps
                    // this same instance.
                    _prevAppointments.Clear();
                    _prevAppointments.AddRange(list);
                    _prevAppointmentsView?.Refresh();

                    _loaded = true;
                }));
            }
            );
        }
    }
}
