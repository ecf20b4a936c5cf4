/*
 * Builds and sends reminder emails for appointments in the window up to the end of the next day.
 * LoadData asks the centre service for agenda entries, turns those with a client into
 * AuxProximasCitas rows, and keeps only rows with a usable email; the view then ticks rows through
 * IsSeleccionado or the select-all commands. SendEmailCommand walks the ticked rows on a
 * background task, turns the editable Message into an XSL fragment, merges it into the
 * RecordatorioCita resource and sends one HTML mail per row. The send task and the stop command
 * share IsSending, the cancellation source and the progress counters, and IsSending decides which
 * commands are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Properties;
using Application = System.Windows.Application;

namespace Pridabex.Windows.ViewModel
{
    public class ProximasCitasEmailViewModel : ViewModelBase
    {
        public string Document { get; set; }
        public string ToEmail { get; set; }
        
        private DelegateCommand _selectAllCommand;
        private DelegateCommand _unselectAllCommand;
        private DelegateCommand _sendEmailCommand;
        private DelegateCommand _stopEmailCommand;
        private DelegateCommand<string> _addTemplateDateCommand;

        private bool _isSending;
        private bool? _blnIsDialogClose;
        private int _numberSent;
        private int _totalSent;
        /// <summary>
        /// Created afresh by each send; the stop command cancels whichever source the latest send
        /// stored here.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Starts as an empty list so the selection commands and the send query have something to
        /// enumerate before LoadData runs.
        /// </summary>
        private List<AuxProximasCitas> _itemsListFilter = new List<AuxProximasCitas>();
        
        /// <summary>
        /// Default body text. At send time each {cliente:...} placeholder is swapped for an XSL
        /// value-of element, and any other text passes through unchanged.
        /// </summary>
        private string _message = "Estimado {cliente:nombre}, le recordamos " +
                                  "que tiene una cita con nosotros el día {cliente:fecha} a las {cliente:hora}." +
                                  " El servicio a realizar será {cliente:servicio}. " +
                                  "Si por algún motivo no puede acudir a la cita o desea cambiar el horario de la misma, " +
                                  "por favor, no dude en ponerse en contacto con nosotros.";

        private string _subject = "Recordatorio de cita";

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public string Subject
        {
            get => _subject;
            set
            {
                _subject = value;
                OnPropertyChanged("Subject");
            }
        }

        /// <summary>
        /// Raising CanExecuteChanged here disables the send and template commands and enables the
        /// stop command while a send runs. The setter can also be reached from the background task,
        /// through its finally block.
        /// </summary>
        public bool IsSending
        {
            get => _isSending;
            private set
            {
                _isSending = value;
                OnPropertyChanged("IsSending");
                OnPropertyChanged("IsSendingVisibility");
                _sendEmailCommand?.RaiseCanExecuteChanged();
                _stopEmailCommand?.RaiseCanExecuteChanged();
                _addTemplateDateCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the progress area's layout space reserved while idle.
        /// </summary>
        public Visibility IsSendingVisibility
        {
            get
            {
                if (!_isSending) return System.Windows.Visibility.Hidden;
                return System.Windows.Visibility.Visible;
            }
        }

        public int TotalSent
        {
            get => _totalSent;
            private set
            {
                _totalSent = value;
                OnPropertyChanged("TotalSent");
                OnPropertyChanged("TotalSentPorcent");
            }
        }
        
        public int NumberSent
        {
            get => _numberSent;
            private set
            {
                _numberSent = value;
                OnPropertyChanged("NumberSent");
                OnPropertyChanged("TotalSentPorcent");
            }
        }

        /// <summary>
        /// Integer percentage, truncated: 3 of 7 sent gives 300 / 7 = 42. Returns 0 before any
        /// send, so the division never sees a zero total.
        /// </summary>
        public int TotalSentPorcent
        {
            get
            {
                if (TotalSent == 0) return 0;
                return NumberSent * 100 / TotalSent;
            }
        }
        
        public List<AuxProximasCitas> ItemsListFilter
        {
            get => _itemsListFilter;
            private set
            {
                _itemsListFilter = value;
                OnPropertyChanged("ItemsListFilter");
            }
        }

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
        /// Loads appointments from now up to the end of the next day, and a Sunday is skipped. For
        /// example, run on a Saturday, timeFrom lands on Monday and the query covers now through
        /// the end of Monday, with the end bound taken from EndOfDay.
        /// </summary>
        public void LoadData()
        {
            List<AuxProximasCitas> items = new List<AuxProximasCitas>();

            EmpleadoRowKey emp = new EmpleadoRowKey {EmpleadoID = Guid.Empty};
            DateTime timeFrom = DateTime.Now.AddDays(1);
            if (timeFrom.DayOfWeek == DayOfWeek.Sunday)
            {
                timeFrom = timeFrom.AddDays(1);
            }

            DateTime timeTo = timeFrom.EndOfDay();
            List<AgendaRow> rows = Service.Centro.GetEntradasAgenda(emp, DateTime.Now, timeTo);
            
            items.Clear();
            
            rows.ForEach(ar =>
                {
                    // Each service name is followed by a space, so two services give "Corte Tinte
                    // ". An entry with no services leaves the string empty, which the send step
                    // prints as Ninguno.
                    string servicios = string.Empty;
                    foreach (var asr in Service.Centro.GetServiciosByAgendaID(new AgendaRowKey
                        {AgendaID = ar.AgendaID}))
                    {
                        var serv = Service.Catalogo.GetServicio(new ServicioRowKey
                            {ServicioID = asr.ServicioID});
                        servicios = servicios + serv.Nombre + " ";
                    }
                    
                    // Agenda entries without a client have nobody to mail and are dropped.
                    if (ar.ClienteID != null)
                    {
                        Citas row = new Citas(ar);
                        // Slashes are stripped from the phone text. The email and sex come from
                        // the client record exposed by Citas.
                        items.Add(new AuxProximasCitas
                        {
                            ClienteID = ar.ClienteID, NombreCompleto = row.NombreCompleto, Email = row.Client.Email, 
                            Fecha = row.FechaCita, Telefono = row.TelefonoFijoMovil.Replace("/", ""),
                            Sexo = row.Client.Sexo, Servicios = servicios
                            
                        });
                    }
                }
            );

            // When no entry qualifies, ItemsListFilter keeps whatever it held before. Otherwise
            // rows with a blank email, or one containing "--", are removed, and the new list
            // replaces the old one and raises ItemsListFilter.
            if (items.Any())
            {
                ItemsListFilter = items
                    .Where(c => !string.IsNullOrWhiteSpace(c.Email))
                    .Where(c=> !c.Email.Contains("--")).ToList();
            }
        }

        public ICommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new DelegateCommand(OnSelectAllCommandExecute);
                }

                return _selectAllCommand;
            }
        }

        private void OnSelectAllCommandExecute(object obj)
        {
            // Each row raises its own IsSeleccionado notification, so no list-level event is
            // needed to update checkboxes.
            _itemsListFilter?.ForEach(x => x.IsSeleccionado = true);
        }

        public ICommand UnselectAllCommand
        {
            get
            {
                if (_unselectAllCommand == null)
                {
                    _unselectAllCommand = new DelegateCommand(OnUnselectAllCommandExecute);
                }

                return _unselectAllCommand;
            }
        }

        private void OnUnselectAllCommandExecute(object obj)
        {
            _itemsListFilter?.ForEach(x => x.IsSeleccionado = false);
        }

        public ICommand SendEmailCommand
        {
            get
            {
                return _sendEmailCommand ?? (_sendEmailCommand = new DelegateCommand(SendEmailCommandExecute, SendEmailCommandCanExecute));
            }
        }

        /// <summary>
        /// Runs on the UI thread. It resets progress, then either starts the background send or,
        /// when nothing is ticked, shows a notice and returns without touching IsSending.
        /// </summary>
        private void SendEmailCommandExecute(object obj)
        {
            cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            NumberSent = 0;
            // The query is deferred, so Count, Any and the background foreach each re-read the
            // IsSeleccionado flags when they enumerate.
            var citas = ItemsListFilter.Where(c => c.IsSeleccionado);
            TotalSent = citas.Count();
            OnPropertyChanged("TotalSentPorcent");

            if (citas.Any())
            {
                IsSending = true;
                // Because the token is passed to Task.Run, a send cancelled before the task starts
                // never runs its body. Inside, the token is checked only between rows, so a mail
                // already being sent completes.
                Task.Run(() =>
                {
                    try
                    {
                        foreach (var item in citas)
                        {
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                // Values the XSL transform reads as parameters. Dates use the
                                // current culture's short date and short time formats.
                                var XslParamList = new Dictionary<string, string>();
                                XslParamList.Add("nombreCliente", item.NombreCompleto);
                                XslParamList.Add("fecha", item.Fecha.ToShortDateString());
                                XslParamList.Add("hora", item.Fecha.ToShortTimeString());
                                XslParamList.Add("servicio",
                                    string.IsNullOrWhiteSpace(item.Servicios) ? "Ninguno" : item.Servicios);

                                // Message is read per row, so each mail uses the text as it stands
                                // when that row is reached.
                                string messageToSend = Message;

                                // Each known placeholder becomes an xsl:value-of of the matching
                                // parameter, and the fecha one is inserted with a leading space.
                                // Other braces, such as {cliente:telefono}, stay as literal text.
                                if (messageToSend.Contains("{cliente:nombre}"))
                                {
                                    messageToSend = messageToSend.Replace("{cliente:nombre}",
                                        "<xsl:value-of select='$nombreCliente' />");
                                }

                                if (messageToSend.Contains("{cliente:fecha}"))
                                {
                                    messageToSend = messageToSend.Replace("{cliente:fecha}",
                                        " <xsl:value-of select='$fecha' />");
                                }

                                if (messageToSend.Contains("{cliente:hora}"))
                                {
                                    messageToSend = messageToSend.Replace("{cliente:hora}",
                                        "<xsl:value-of select='$hora' />");
                                }

                                if (messageToSend.Contains("{cliente:servicio}"))
                                {
                                    messageToSend = messageToSend.Replace("{cliente:servicio}",
                                        "<xsl:value-of select='$servicio' />");
                                }

                                // Every <xsl:text/> marker in the resource template is replaced by
                                // the prepared message. The message's value-of elements thus
                                // become part of the stylesheet given to CreateNotificationFromXsl
                                // together with XslParamList.
                                string plantilla = Resources.RecordatorioCita;
                                plantilla = plantilla.Replace("<xsl:text/>", messageToSend);

                                string emailHtml =
                                    Service.Notification.CreateNotificationFromXsl(XslParamList, plantilla);
                                Service.Notification.SendHtml(item.Email, Subject, emailHtml);
                                // Counts only mails whose send call returned, and drives the
                                // progress percentage.
                                NumberSent++;
                            }
                        }

                        // The success notice and dialog close happen only when the loop was not
                        // cancelled. The message box goes through the dispatcher because this code
                        // runs on a worker thread.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            Application.Current.Dispatcher.Invoke(
                                new Action(() => MessageBoxPridaBex.Show(
                                    "Se han enviados los mensajes correctamente",
                                    "Pridabex",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information)));

                            IsDialogClose = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from building or sending a mail ends the whole loop. Rows
                        // after it are not attempted and the dialog stays open.
                        Application.Current.Dispatcher.Invoke(
                            new Action(() => MessageBoxPridaBex.Show(
                                "No se han podido enviar los mensajes. Es posible que la funcionalidad de correo electronico no esté configurado de forma correcta",
                                "Pridabex",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information)));
                    }
                    finally
                    {
                        // A cancelled send was already marked idle by Stop; a newer send may own the flag now.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            IsSending = false;
                        }
                    }
                },cancellationToken);
                return;
            }
            
            Application.Current.Dispatcher.Invoke(
                new Action(() => MessageBoxPridaBex.Show(
                    "No se ha selecionado ningun cliente",
                    "Pridabex",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information)));
        }

        /// <summary>
        /// Send, template insertion and stop are kept mutually exclusive through _isSending.
        /// </summary>
        private bool SendEmailCommandCanExecute(object arg)
        {
            return !_isSending;
        }
        
        public ICommand StopEmailCommand
        {
            get
            {
                return _stopEmailCommand ?? (_stopEmailCommand = new DelegateCommand(StopEmailCommandExecute, StopEmailCommandCanExecute));
            }
        }
        
        /// <summary>
        /// Enabled only while sending, so cancellationTokenSource was created by the running send.
        /// IsSending is cleared at once rather than when the task next checks the token.
        /// </summary>
        private void StopEmailCommandExecute(object obj)
        {
            cancellationTokenSource.Cancel();
            IsSending = false;
            MessageBoxPridaBex.Show("Se ha cancelado el envío de correos electrónicos. " +
                                    "IMPORTANTE: Es posible que algunos email ya hayan sido enviados.", 
                "Pridabex",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private bool StopEmailCommandCanExecute(object arg)
        {
            return _isSending;
        }
        
        public ICommand AddTemplateDataCommand
        {
            get
            {
                return _addTemplateDateCommand ?? (_addTemplateDateCommand = new DelegateCommand<string>(AddTemplateDataCommandExecute, AddTemplateDataCommandCanExecute));
            }
        }

        /// <summary>
        /// Appends the parameter wrapped in braces, so "cliente:hora" adds "{cliente:hora}" to the
        /// end of Message. The tripled braces in the interpolated string are escaped literal braces
        /// around the value.
        /// </summary>
        private void AddTemplateDataCommandExecute(string template)
        {
            Message += $"{{{template}}}";
        }

        private bool AddTemplateDataCommandCanExecute(object arg)
        {
            return !_isSending;
        }
    }

    /// <summary>
    /// One row of the reminder list. Only IsSeleccionado raises change notifications; the other
    /// setters just store the value LoadData gives them.
    /// </summary>
    public class AuxProximasCitas : ViewModelBase
    {
        private Guid? _clienteID;
        private DateTime _fecha;
        private string _nombreCompleto;
        private string _telefono;
        private string _email;
        private bool _sexo;
        private bool _isSeleccionado;
        private string _servicios;

        public Guid? ClienteID
        {
            get => _clienteID;
            set => _clienteID = value;
        }

        public DateTime Fecha
        {
            get => _fecha;
            set => _fecha = value;
        }

        public string NombreCompleto
        {
            get => _nombreCompleto;
            set => _nombreCompleto = value;
        }

        public string Telefono
        {
            get => _telefono;
            set => _telefono = value;
        }

        public string Email
        {
            get => _email;
            set => _email = value;
        }

        public string Servicios
        {
            get => _servicios;
            set => _servicios = value;
        }

        public bool Sexo
        {
            get => _sexo;
            set => _sexo = value;
        }

        public bool IsSeleccionado
        {
            get => _isSeleccionado;
            set
            {
                _isSeleccionado = value;
                OnPropertyChanged("IsSeleccionado");
            }
        }
    }
}
