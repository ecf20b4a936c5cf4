/*
 * Wraps one bono line entity for data binding and writes each edited field straight to the
 * database. Every public property reads from the wrapped entity. The setters for service names,
 * quantities, service IDs and prices call Service.Common.Update on table BonoLinea, keyed by the
 * line's BonoLineaID, then store the value locally and raise PropertyChanged. BonoLineaID itself
 * is only stored in memory; it is never persisted or announced.
 */
using System.ComponentModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
    class BonoServiciosLine : INotifyPropertyChanged
    {
        private readonly BonoServicios _innerData = new BonoServicios();
        /// <summary>
        /// The given entity is kept by reference, so edits made through this wrapper change the
        /// caller's object as well as the database row.
        /// </summary>
        public BonoServiciosLine(BonoServicios bono)
        {
            _innerData = bono;
        }

        /// <summary>
        /// BonoLineaID is the key in every Update call below. Changing it sends later writes to a
        /// different row, and the change raises no PropertyChanged.
        /// </summary>
        public int BonoLineaID
        {
            get { return  _innerData.BonoLineaID; }
            set { _innerData.BonoLineaID = value; }
        }
        public string NombreServicio1
        {
            get
            {
                return _innerData.NombreServicio1 ;
            }
            set
            {
                // Assigning the current value does nothing: there is no database write and no
                // event.
                if (value != _innerData.NombreServicio1)
                {
                    // The database write comes before the local assignment. If Update throws, the
                    // entity keeps its old value and no notification is raised.
                    Service.Common.Update("BonoLinea", "nombreServicio1", value,
                        "bonolineaID", BonoLineaID);
                    _innerData.NombreServicio1 = value;
                    OnNotifyPropertyChanged("NombreServicio1");
                }
            }
        }
        public string NombreServicio2
        {
            get { return _innerData.NombreServicio2; }
            set
            {
                if (value != _innerData.NombreServicio2)
                {
                    Service.Common.Update("BonoLinea", "nombreServicio2", value,
                        "bonolineaID", BonoLineaID);
                    _innerData.NombreServicio2 = value;
                    OnNotifyPropertyChanged("NombreServicio2");
                }
            }
        }
        public int Cantidad1
        {
            get { return _innerData.Cantidad1; }
            set
            {
                if (value != _innerData.Cantidad1)
                {
                    Service.Common.Update("BonoLinea", "cantidad1", value,
                     "bonolineaID", BonoLineaID);
                    _innerData.Cantidad1 = value;
                    OnNotifyPropertyChanged("Cantidad1");
                }
            }
        }
        public int? Cantidad2
        {
            get { return _innerData.Cantidad2; }
            set
            {
                // For the nullable fields, null equals null, but null against 3 counts as a
                // change. Clearing Cantidad2 from 3 therefore sends null to Update for column
                // cantidad2.
                if (value != _innerData.Cantidad2)
                {
                    Service.Common.Update("BonoLinea", "cantidad2", value,
                     "bonolineaID", BonoLineaID);
                    _innerData.Cantidad2 = value;
                    OnNotifyPropertyChanged("Cantidad2");
                }
            }
        }
        public long ServicioID1
        {
            get { return _innerData.ServicioID1; }
            set
            {
                if (value != _innerData.ServicioID1)
                {
                    Service.Common.Update("BonoLinea", "ServicioID1", value,
                    "bonolineaID", BonoLineaID);
                    _innerData.ServicioID1 = value;
                    OnNotifyPropertyChanged("ServicioID1");
                }
            }
        }
        public long? ServicioID2
        {
            get { return _innerData.ServicioID2; }
            set
            {
                // ServicioID2 is compared as long?, so moving from 12 to null writes null for
                // column ServicioID2 of the same row.
                if (value != _innerData.ServicioID2)
                {
                    Service.Common.Update("BonoLinea", "ServicioID2", value,
                    "bonolineaID", BonoLineaID);
                    _innerData.ServicioID2 = value;
                    OnNotifyPropertyChanged("ServicioID2");
                }
            }
        }
        public decimal PvpServicio1
        {
            get { return _innerData.PvpServicio1; }
            set
            {
                if (value != _innerData.PvpServicio1)
                {
                    Service.Common.Update("BonoLinea", "pvpServicio1", value,
                       "bonolineaID", BonoLineaID);
                    _innerData.PvpServicio1 = value;
                    OnNotifyPropertyChanged("PvpServicio1");
                }
            }
        }
        public decimal? PvpServicio2
        {
            get { return _innerData.PvpServicio2; }
            set
            {
                if (value != _innerData.PvpServicio2)
                {
                    Service.Common.Update("BonoLinea", "pvpServicio2", value,
                        "bonolineaID", BonoLineaID);
                    _innerData.PvpServicio2 = value;
                    OnNotifyPropertyChanged("PvpServicio2");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Runs on whichever thread called the setter. With no subscribers, no event arguments are
        /// created.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);

                PropertyChanged(this, e);
            }
        }
    }
}
