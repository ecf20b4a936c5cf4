/*
 * Holds the Factura search filters (name, NIF, invoice code and a date range) and raises a change
 * notification when a property is set. The date setters keep the start no later than the end. The
 * reset methods write the fields directly and then call the base reset. Until a reset runs, both
 * dates keep their default value.
 */
using Pridabex.Windows.Source;
using System;

namespace Pridabex.Windows.Controller.SearchParam
{
    class FacturaSearchParams : SearchParams
    {
        string _nombre;
        string _nif;
        string _facturaCode;

        DateTime _fechaInicial;
        DateTime _fechaFinal;

        public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(nameof(Nombre)); } }

        public string Nif { get => _nif; set { _nif = value; OnPropertyChanged(nameof(Nif)); } }
        public string FacturaCode { get => _facturaCode; set { _facturaCode = value; OnPropertyChanged(nameof(FacturaCode)); } }


        /// <summary>
        /// If the new start is after the end, the end moves to one day after the start. For
        /// example, setting the start to day 10 while the end is day 5 gives an end of day 11. The
        /// end's notification is raised before the start's.
        /// </summary>
        public DateTime FechaInicial { get => _fechaInicial; set
            {
                _fechaInicial = value;
                if (_fechaInicial > _fechaFinal)
                {
                    _fechaFinal = _fechaInicial.AddDays(1);
                    OnPropertyChanged(nameof(FechaFinal));
                }
                OnPropertyChanged(nameof(FechaInicial));
            }
        }
        public DateTime FechaFinal { get => _fechaFinal; set 
            {
                _fechaFinal = value;
                if (_fechaFinal < _fechaInicial)
                {
                    _fechaInicial = _fechaFinal.AddDays(-1);
                    OnPropertyChanged(nameof(FechaInicial));
                }
                OnPropertyChanged(nameof(FechaFinal));
            } 
        }    

        public void ResetToDate(DateTime date)
        {
            SetToDate(date);
            base.Reset(true);
        }

        private void SetToDate(DateTime date)
        {
            _nombre = string.Empty;
            _nif = string.Empty;
            _facturaCode = string.Empty;
            
            // If a month after date lies beyond today, the range becomes the last month up to
            // today. Otherwise it runs one month from date. Reset passes DateTime.Now, so it
            // always takes the first branch.
            DateTime primeroMes = date.Date.AddMonths(1);
            if (primeroMes > DateTime.Now.Date)
            {
                _fechaInicial = DateTime.Now.Date.AddMonths(-1);
                _fechaFinal = DateTime.Now.Date;
            }
            else
            {
                _fechaInicial = date.Date;
                _fechaFinal = date.Date.AddMonths(1);               
            }
        }

        public override void Reset(bool notify)
        {
            SetToDate(DateTime.Now);
            base.Reset(notify);
        }
    }
}
