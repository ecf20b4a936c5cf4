/*
 * Shows one client's upcoming appointments over a chosen span and lets the user delete or print
 * them. The constructor sets a one-year span and loads the rows. The week, month and year commands
 * change _cantDias and reload through CheckResult, which refills the one list instance that a
 * CollectionView wraps, so the bound view follows every reload. Deleting an entry and printing
 * both go through confirmation boxes, and a confirmed print preview sets IsDialogClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Binding = System.Windows.Data.Binding;

namespace Pridabex.Windows.ViewModel
{
    internal class ProximasCitasViewModel  : ViewModelBase
    {
        private bool? _blnIsDialogClose;
        private List<ProximasCitasRow> _proximasCitas;
        private CollectionView _proximasCitasView;
        private int _cantDias;
        private bool _semana;
        private bool _mes;
        private bool _agno;
        private readonly Guid _clienteID;
        private ICommand _semanaCommand;
        private ICommand _mesCommand;
        private ICommand _agnoCommand;
        private ICommand _deleteAppointmentCommand;
        private ICommand _printListCommand;

        /// <summary>
        /// Set to true after a print preview is confirmed, so whatever binds it can react.
        /// </summary>
        public bool? IsDialogClose
        {
            get => _blnIsDialogClose;
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose"); 
            }
        }
        
        /// <summary>
        /// Created lazily from the default view of _proximasCitas on first read. The constructor
        /// has already filled the list through CheckResult before any outside read is possible.
        /// </summary>
        public CollectionView ProximasCitasView
        {
            get
            {
                if (_proximasCitasView == null)
                {
                    _proximasCitasView = (CollectionView)CollectionViewSource.GetDefaultView(_proximasCitas);
                }

                return _proximasCitasView;
            }
        }

        /// <summary>
        /// The three flags are only stored and announced here. The range commands clear the other
        /// two flags, and nothing in this class sets the chosen one to true.
        /// </summary>
        public bool IsCheckedSemana
        {
            get => _semana;
            set
            {
                _semana = value;
                OnPropertyChanged("IsCheckedSemana");
            }
        }

        public bool IsCheckedMes
        {
            get => _mes;
            set
            {
                _mes = value;
                OnPropertyChanged("IsCheckedMes");
            }
        }
        
        public bool IsCheckedAgno
        {
            get => _agno;
            set
            {
                _agno = value;
                OnPropertyChanged("IsCheckedAgno");
            }
        }

        /// <summary>
        /// Starts in year mode and loads at once, so _proximasCitas is set before ProximasCitasView
        /// can first be read.
        /// </summary>
        public ProximasCitasViewModel(Guid clienteID)
        {
            _semana = false;
            _mes = false;
            _agno = true;

            // The year span is 366 days when the range contains a 29 February. From March on
            // that falls in the next year; in January and February it falls in the current year.
            _cantDias = (DateTime.Today.Month > 2) ? 
                (DateTime.IsLeapYear(DateTime.Today.Year + 1) ? 366 : 365) : 
                (DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365);

            _clienteID = clienteID;

            CheckResult(_clienteID);
        }

        /// <summary>
        /// Queries appointments for guidID from today to today plus _cantDias. The first call
        /// stores the returned list and announces the view; later calls clear and refill that same
        /// list, because the CollectionView wraps the instance and would keep showing a replaced
        /// one. Refresh is skipped while the view has not been read yet.
        /// </summary>
        public void CheckResult(Guid guidID)
        {
            DateTime fromDate = DateTime.Today;
            DateTime toDate = DateTime.Today.AddDays(_cantDias);

            ClienteRowKey key = new ClienteRowKey {ClienteID = guidID};

            if (_proximasCitas == null)
            {
                _proximasCitas = Service.Centro.CitasByCliente(key, fromDate, toDate);
                OnPropertyChanged("ProximasCitasView");
            }
            else
            {
                _proximasCitas.Clear();
                _proximasCitas.AddRange(Service.Centro.CitasByCliente(key, fromDate, toDate));
                _proximasCitasView?.Refresh();
            }
        }

        public ICommand SemanaCommand
        {
            get
            {
                if (_semanaCommand == null)
                {
                    _semanaCommand = new DelegateCommand(SemanaCommandExecute);
                }

                return _semanaCommand;
            }
        }
        
        private void SemanaCommandExecute()
        {
            IsCheckedAgno = false;
            IsCheckedMes = false;
            _cantDias = 7;
            CheckResult(_clienteID);
        }
        
        public ICommand MesCommand
        {
            get
            {
                if (_mesCommand == null)
                {
                    _mesCommand = new DelegateCommand(MesCommandExecute);
                }

                return _mesCommand;
            }
        }

        private void MesCommandExecute()
        {
            IsCheckedAgno = false;
            IsCheckedSemana = false;
            // Month mode uses a fixed 30 days, not the length of the calendar month.
            _cantDias = 30;
            CheckResult(_clienteID);
        }
        
        public ICommand AgnoCommand
        {
            get
            {
                if (_agnoCommand == null)
                {
                    _agnoCommand = new DelegateCommand(AgnoCommandExecute);
                }

                return _agnoCommand;
            }
        }

        private void AgnoCommandExecute()
        {
            IsCheckedSemana = false;
            IsCheckedMes = false;
            // Same 365/366 rule as the constructor. In March of a year before a leap year, the
            // span reaches the next 29 February and gets 366 days.
            _cantDias = (DateTime.Today.Month > 2) ?
                (DateTime.IsLeapYear(DateTime.Today.Year + 1) ? 366 : 365) :
                (DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365);
            CheckResult(_clienteID);
        }
        
        public ICommand DeleteAppointmentCommand
        {
            get
            {
                if (_deleteAppointmentCommand == null)
                {
                    _deleteAppointmentCommand = new DelegateCommand(DeleteAppointmentCommandExecute);
                }

                return _deleteAppointmentCommand;
            }
        }

        /// <summary>
        /// The parameter must be a boxed int AgendaID, and null returns silently. Nothing is
        /// deleted unless the user answers Yes, and afterwards the list is reloaded with the
        /// current span.
        /// </summary>
        private void DeleteAppointmentCommandExecute(object parameter)
        {
            if (parameter == null) return;

            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteCita,
                    "Pridabex",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) != MessageBoxResult.Yes) return;

            AgendaRowKey key = new AgendaRowKey {AgendaID = (int) parameter};

            Service.Centro.DeleteEntradaAgenda(key);

            CheckResult(_clienteID);
        }
        
        public ICommand PrintDatosTecnicosCommand
        {
            get
            {
                if (_printListCommand == null)
                {
                    _printListCommand = new DelegateCommand(PrintListCommandExecute);
                }

                return _printListCommand;
            }
        }
        
        private bool PrintListCommandCanExecute()
        {
            bool bResult = false;

            if (_proximasCitasView.Count > 0)
            {
                bResult = true;
            }
            
            return bResult;
        }

        /// <summary>
        /// Builds one PrintServiciosObject per loaded appointment and fetches each row's services
        /// from the centre service one call at a time. It then transforms the rows with the
        /// PrintNextCitas XSL template and shows the result in a preview window. Null employee
        /// names and comments print as empty strings, comments are trimmed, and Fecha uses
        /// DateTime.ToString in the current culture.
        /// </summary>
        private void PrintListCommandExecute()
        {
            if (MessageBoxPridaBex.Show(TextResources.PrintList,
                    "Pridabex",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                var result =
                    (from app in _proximasCitas 
                        select new
                        {
                            app = app,
                            xml = app
                        }).Select(t1 => new PrintServiciosObject
                        {
                            Cliente = t1.app.NombreCliente,
                            Empleado = t1.app.NombreEmpleado != null
                            ? t1.app.NombreEmpleado
                            : string.Empty,
                            Fecha = t1.app.FechaInicio.ToString(),
                            Comentario = t1.app.Comentario != null
                            ? t1.app.Comentario.Trim()
                            : string.Empty,
                            Servicios = Service.Centro.GetServicioByAgendaID(t1.app.AgendaID)
                        })
                        .ToList();

                string detalleServicios = Service.Notification.CreateNotificationFromXsl(result, Reports.Plantillas.PrintNextCitas);

                // The preview title uses the first row's client name; an empty list gives an empty
                // name.
                string nombreCliente = _proximasCitas.Count > 0 ? _proximasCitas[0].NombreCliente : string.Empty;
                var frmVistaPrevia =
                    new VistaPreliminarImpresion(detalleServicios, $"Listado Citas {nombreCliente}");
                var showVistaPrevia = frmVistaPrevia.CustomShowDialog();

                // CustomShowDialog returns a nullable bool, and only an explicit true counts as
                // printed and closes this dialog.
                if (showVistaPrevia != null && showVistaPrevia.Value)
                {
                    MessageBoxPridaBex.Show("Imprimido correctamente",
                        "Pridabex",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    IsDialogClose = true;
                }
            }
        }
        
        private DataTemplate getDataTemplate(string date)
        {
            Binding binding = new Binding();
            binding.Path = new PropertyPath(date);
            binding.ConverterCulture = Thread.CurrentThread.CurrentUICulture;

            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(
                typeof(System.Windows.Controls.TextBlock));

            factory.SetValue(System.Windows.Controls.TextBlock.TextProperty, binding);
            template.VisualTree = factory;

            return template;
        }
    }
    
    /// <summary>
    /// Flat record handed to the XSL transform, one per appointment in the print list.
    /// </summary>
    public class PrintServiciosObject
    {
        public string Cliente { get; set; }
        public string Empleado { get; set; }
        public string Fecha { get; set; }
        public List<ServicioRow> Servicios { get; set; }
        public string Comentario { get; set; }
    }
}
