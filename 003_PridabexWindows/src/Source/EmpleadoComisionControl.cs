/*
 * Holds one employee's commission percentages for products and services in three groups: a general
 * pair and two pairs tied to department IDs 1 and 2. The constructor sorts the given rows into the
 * matching row ID and backing fields. Each percentage setter then raises PropertyChanged so bound
 * views refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Pridabex.Windows.Source
{
    internal class EmpleadoComisionControl : INotifyPropertyChanged
    {

        /// <summary>
        /// Every percentage starts as null, so a group with no matching row keeps null percentages
        /// and its row ID stays 0.
        /// </summary>
        private double? _porcProducto = default;
        private double? _porcProductoEstetica = default;
        private double? _porcProductoPeluqueria = default;
        private double? _porcServicio = default;
        private double? _porcServicioEstetica = default;
        private double? _porcServicioPeluqueria = default; 

        public int EmpleadoComisionGeneralID { get; set; }
        public double? PorcProducto    
        { 
            get
            {
                return _porcProducto;
            }
            set
            {
                _porcProducto = value;
                OnPropertyChanged("PorcProducto");
            }
        }
        public double? PorcServicio
        {
            get
            {
                return _porcServicio;
            }
            set
            {
                _porcServicio = value;
                OnPropertyChanged("PorcServicio");
            }
        }


        public int EmpleadoComisionPeluqueriaID { get; set; }
        /// <summary>
        /// Unlike the other five percentages, this getter turns an unset value into 0, so a missing
        /// department-1 row reads as 0 here but null for PorcServicioPeluqueria.
        /// </summary>
        public double? PorcProductoPeluqueria
        {
            get
            {
                if (_porcProductoPeluqueria == null)
                    return 0;
                else
                    return _porcProductoPeluqueria;
            }
            set
            {
                _porcProductoPeluqueria = value;
                OnPropertyChanged("PorcProductoPeluqueria");
            }
        }
        public double? PorcServicioPeluqueria
        {
            get
            {
                return _porcServicioPeluqueria;
            }
            set
            {
                _porcServicioPeluqueria = value;
                OnPropertyChanged("PorcServicioPeluqueria");
            }
        }


        public int EmpleadoComisionEsteticaID { get; set; }
        public double? PorcProductoEstetica
        {
            get
            {
                return _porcProductoEstetica;
            }
            set
            {
                _porcProductoEstetica = value;
                OnPropertyChanged("PorcProductoEstetica");
            }
        }
        public double? PorcServicioEstetica
        {
            get
            {
                return _porcServicioEstetica;
            }
            set
            {
                _porcServicioEstetica = value;
                OnPropertyChanged("PorcServicioEstetica");
            }
        }

        public EmpleadoComisionControl(List<ixsaNex.Pridabex.Data.Entities.EmpleadoComisionRow> comisiones)
        {
            // Rows are taken in list order, so a later row for the same group overwrites the
            // earlier one. A DepartamentoID other than null, 1 or 2 matches no branch and is
            // skipped; an empty list leaves all defaults.
            foreach (var item in comisiones)
            {
                if (item.DepartamentoID == null)
                {
                    EmpleadoComisionGeneralID = item.EmpleadoComisionID;
                    // The constructor sets the backing fields rather than the properties, so no
                    // PropertyChanged event is raised while the object is being built.
                    this._porcProducto = item.PorcProducto;
                    this._porcServicio = item.PorcServicio;
                }
                else if ((int)item.DepartamentoID == 1)
                {
                    EmpleadoComisionPeluqueriaID = item.EmpleadoComisionID;
                    this._porcProductoPeluqueria = item.PorcProducto;
                    this._porcServicioPeluqueria = item.PorcServicio;
                }
                else if ((int)item.DepartamentoID == 2)
                {
                    EmpleadoComisionEsteticaID = item.EmpleadoComisionID;
                    this._porcProductoEstetica = item.PorcProducto;
                    this._porcServicioEstetica = item.PorcServicio;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed in must match the property name exactly, or listeners bound to that
        /// property will not see the change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this returns instead of invoking it.
            if (PropertyChanged == null) return;
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            PropertyChanged(this, args);
        }
    }
}
