/*
 * Groups one employee with an observable list of that employee's agenda rows, for per-person
 * columns of a day diary. The row is kept as given, and Nombre and Resourceid read straight from
 * it. Clear and Add change the list, and Entradas exposes it as a view.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Pridabex.Windows.Source
{
    public class DiaryDayResourceData
    {
        #region Members
        private readonly EmpleadoRow _empleado;
        private readonly ObservableCollection<AgendaRow> _entradas;
        #endregion Members

        #region Constructor
        public DiaryDayResourceData(EmpleadoRow resource)
        {
            _empleado = resource;
            _entradas = new ObservableCollection<AgendaRow>();
        }
        #endregion Constructor

        #region Properties

        public EmpleadoRow Resource
        {
            get { return _empleado; }
        }

        public string Nombre
        {
            get { return _empleado.Nombre; }
        }

        public Guid Resourceid
        {
            get { return _empleado.EmpleadoID; }
        }

        /// <summary>
        /// Each get builds a new CollectionView over the same collection, so separate callers do
        /// not share current-item position, but all of them see Add and Clear through the
        /// collection's change notifications.
        /// </summary>
        public CollectionView Entradas
        {
            get 
            {
                return new CollectionView(_entradas);
            }
        }
        #endregion Properties

        #region Methods
        public void Clear()
        {
            _entradas.Clear();
        }

        public void Add(AgendaRow entrada)
        {
            _entradas.Add(entrada);
        }
        #endregion Methods
    }
}
