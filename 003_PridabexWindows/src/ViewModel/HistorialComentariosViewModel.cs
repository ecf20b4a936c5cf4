/*
 * Loads a client's comments since a date one year back and exposes them through a collection view
 * that is created on first read. The constructor works out the length of that year in days and
 * runs the load once.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Pridabex.Windows.ViewModel
{
    internal class HistorialComentariosViewModel : ViewModelBase
    {
        private readonly int _cantDias;
        private readonly Guid _clienteID;
        private List<Comentario> _clienteComentarios;
        private CollectionView _clienteComentariosView;

        public CollectionView HistorialComentariosView
        {
            get
            {
                if (_clienteComentariosView == null)
                {
                    _clienteComentariosView = (CollectionView)CollectionViewSource.GetDefaultView(_clienteComentarios);
                }

                return _clienteComentariosView;
            }
        }

        public HistorialComentariosViewModel(Guid clienteID)
        {
            // Gives 366 when the past year spans a 29 February. From March on, this year's leap
            // status decides; in January and February, last year's does. For example, a January
            // that follows a leap year gives 366.
            _cantDias = ((DateTime.Today.Month > 2) ? (DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365) : (DateTime.IsLeapYear(DateTime.Today.Year - 1) ? 366 : 365));
            _clienteID = clienteID;

            CheckResult(_clienteID);
        }

        public void CheckResult(Guid guidID)
        {
            var lastMovs = DateTime.Today.AddDays(-_cantDias);
            _clienteComentarios = Service.Venta.GetClienteComentarios(guidID, lastMovs);
        }
    }
}
