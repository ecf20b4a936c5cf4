/*
 * Supplies the customer screen's toolbar actions (ticket, pending services, SMS, email,
 * appointment, technical-sheet printing, invoice, quote, points change and account payment) as
 * lazily built commands bound to the customer controller. The availability tests read the selected
 * customer, the user's security profile or permissions, application parameters and the result of
 * CheckIfCajaOpened. The actions open modal dialogs or other screens, or print documents. The two
 * Varios customer IDs are excluded from the pending-service, invoice, quote and payment actions.
 * RaiseCanExecutedChanged re-queries every command that has been created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Services.Client;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Pridabex.Windows.WordTemplate;
using Service = Pridabex.Windows.Service;

namespace Pridabex.Windows.Controller.ToolCommand
{
    internal class ClienteToolCommands : ToolCommandsEditBase
    {
        #region Attributes

        /// <summary>
        /// All fields start null and are built by their property getters on first read.
        /// </summary>
        private DelegateCommand _crearCita,
                                _createTicketCliente,
                                _enviarEmail,
                                _enviarSms, 
                                _printDatosTecnicos,
                                _createPresupuesto,
                                _createFactura,
                                _modificarPuntuaciom,
                                _pagoCuenta;

        /// <summary>
        /// This one is a DelegateCommandAsyncCanExecute rather than a DelegateCommand, but it is
        /// refreshed in RaiseCanExecutedChanged like the others.
        /// </summary>
        private DelegateCommandAsyncCanExecute _viewServiciosPendientes;

        #endregion

        #region ..ctor

        public ClienteToolCommands(ClienteController controller)
            : base(controller) { }

        #endregion

        #region Control commands

        public ICommand CreateTicketClienteCommand
        {
            get
            {
                if (_createTicketCliente == null)
                {
                    _createTicketCliente = new DelegateCommand(CreateTicketClienteCommandExecute, CreateTicketClienteCommandCanExecute);
                }

                return _createTicketCliente;
            }
        }
        protected virtual void CreateTicketClienteCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            // A ticket needs a customer and a CheckIfCajaOpened result other than 0. If either is
            // missing, or there is no controller, the message is shown instead.
            if (controller != null && controller.Cliente != null && controller.CheckIfCajaOpened() != 0)
            {
                controller.InitTicket();
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.CUSTOMER_MESSAGE_NEWTICKET_CHECKOUTCLOSED, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        protected virtual bool CreateTicketClienteCommandCanExecute()
        {
            // Only checks that a customer is selected. CheckIfCajaOpened is called only on
            // execution, so with a result of 0 the button stays enabled and clicking it shows the
            // message.
            if ((this.Controller as ClienteController).Cliente != null)
                return true;
            return false;
        }

        public ICommand ViewServiciosPendientesCommand
        {
            get
            {
                if (_viewServiciosPendientes == null)
                {
                    _viewServiciosPendientes = new DelegateCommandAsyncCanExecute(ViewServiciosPendientesCommandExecute, ViewServiciosPendientesCommandCanExecute);
                }

                return _viewServiciosPendientes;
            }
        }
        protected virtual void ViewServiciosPendientesCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller == null || controller.Cliente == null)
            {
                return;
            }

            // A non-empty result from either list of pending bonuses is enough. Because ||
            // short-circuits, the generic list is only queried when the customer-specific list is
            // empty.
            bool result = Service.Venta.GetBonosPendientesByCliente(controller.Cliente.ClienteID).Count > 0 ||
                          Service.Venta.GetBonosGenericosPendientesByCliente(controller.Cliente.ClienteID).Count > 0;

            if (!result)
            {
                MessageBoxPridaBex.Show(TextResources.InfoNoBonosPendientes, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            else
            {
                // The dialog opens only when there is at least one pending bonus to show;
                // otherwise the user gets an information message.
                ModalWindowExtensions.CustomShowDialog(new ClienteServiciosPendientes(controller.Cliente.ClienteID));
            }
        }
        protected virtual bool ViewServiciosPendientesCommandCanExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                // The two Varios customer IDs never get this command.
                if (!controller.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) &&
                    !controller.Cliente.ClienteID.Equals(Const.ClienteVariosMujer))
                {
                    return true; 
                }
            }
            
            return false;
        }

        public ICommand EnviarSMSCommand
        {
            get
            {
                if (_enviarSms == null)
                {
                    _enviarSms = new DelegateCommand(EnviarSMSCommandExecute, EnviarSmsCommandCanExecute);
                }

                return _enviarSms;
            }
        }
        protected virtual void EnviarSMSCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if(controller != null&& controller.Cliente != null)
            {
                // Opens the SMS dialog with the customer's mobile number; the second argument is
                // passed as null.
                ModalWindowExtensions.CustomShowDialog(new EnvioSMS(controller.Cliente.TelefonoMovil, null));
            }
        }
        protected virtual bool EnviarSmsCommandCanExecute()
        {
            // Two independent conditions must both hold: the user may send SMS, and the customer
            // accepts SMS with a phone number that validates.
            bool sendSmsForUser = false;

            if (Source.Security.Current != null)
            {
                // Gerente and Encargado profiles may always send. Other profiles may send only
                // when the SeguridadEnviarSms parameter is on. With no current user the flag stays
                // false.
                if(Source.Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente || Source.Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado)
                {
                    sendSmsForUser = true;
                }
                else if (global::Pridabex.Windows.Parameters.Default.SeguridadEnviarSms)
                {
                    sendSmsForUser = true;
                }
            }

            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                int resultado = 0;

                // A null or false EnviarSMS leaves resultado at 0, so ValidateTelephone is only
                // called for customers who accept SMS. Any non-zero result counts as valid.
                if(controller.Cliente.EnviarSMS.HasValue)
                {
                    if(controller.Cliente.EnviarSMS.Value)
                    {
                        resultado = controller.ValidateTelephone();    
                    }
                }

                return resultado != 0 && sendSmsForUser;
            }

            return false;

        }

        public ICommand EnviarEmailCommand
        {
            get
            {
                if (_enviarEmail == null)
                {
                    _enviarEmail = new DelegateCommand(EnviarEmailCommandExecute, EnviarEmailCommandCanExecute);
                }

                return _enviarEmail;
            }
        }
        protected virtual void EnviarEmailCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if(controller != null && controller.Cliente != null)
            {
                string message = string.Empty;
                // The address is trimmed and lower-cased before it is passed to the email dialog;
                // the other two arguments are empty strings.
                ModalWindowExtensions.CustomShowDialog(new SendEmailView(controller.Cliente.Email.Trim().ToLower(), string.Empty, message));
            }
        }
        protected virtual bool EnviarEmailCommandCanExecute()
        {
            // Email is unavailable unless both the UserMail and UserMail2 parameters are set.
            if (string.IsNullOrEmpty(Parameters.Default.UserMail) || string.IsNullOrEmpty(Parameters.Default.UserMail2))
            {
                return false;
            }

            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                int resultado = 0;

                // Follows the same pattern as SMS: only a customer with EnviarEmail true gets
                // ValidateEmail called, and a non-zero result enables the command.
                if (controller.Cliente.EnviarEmail.HasValue)
                {
                    if (controller.Cliente.EnviarEmail.Value)
                    {
                        resultado = controller.ValidateEmail();
                    }
                }

                return resultado != 0;
            }

            return false;
        }

        public ICommand CrearCitaCommand
        {
            get
            {
                if (_crearCita == null)
                {
                    _crearCita = new DelegateCommand(CrearCitaCommandExecute, CrearCitaCommandCanExecute);
                }
                return _crearCita;
            }
        }
        protected virtual void CrearCitaCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                // Opens the appointment dialog for this customer, starting from today's date.
                ClienteRowKey key = new ClienteRowKey { ClienteID = controller.Cliente.ClienteID };

                ModalWindowExtensions.CustomShowDialog(new CrearCita(key, DateTime.Today));
            }
        }
        protected virtual bool CrearCitaCommandCanExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                return true;
            }

            return false;
        }

        public ICommand PrintDatosTecnicosCommand
        {
            get
            {
                if (_printDatosTecnicos == null)
                {
                    _printDatosTecnicos = new DelegateCommand(PrintDatosTecnicosCommandExecute, PrintDatosTecnicosCommandCanExecute);
                }

                return _printDatosTecnicos;
            }
        }
        protected virtual void PrintDatosTecnicosCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller != null)
            {
                System.Globalization.TextInfo textInfo = System.Globalization.CultureInfo.CurrentCulture.TextInfo;

                ClienteRowKey clienteKey = new ClienteRowKey { ClienteID = controller.Cliente.ClienteID };
                // The sheet is built from the customer's technical entries, then the observation
                // entry, then a fixed Comentario entry appended at the end.
                List<Ficha> fichaCliente = Service.Venta.GetClienteFichaTecnicoByCliente(clienteKey);
                fichaCliente.Add(Service.Venta.GetClienteFichaTecnicoObservacionByCliente(clienteKey));
                fichaCliente.Add(new Ficha { FichaTecnicoConceptoID = 11, Concepto = "Comentario" });

                // When the client template directory exists and holds .docx files, the user picks
                // from those templates. Otherwise the method falls back to the direct print path
                // further down.
                if (System.IO.Directory.Exists(ixsaNex.Pridabex.Biz.Consts.COMMON_CLIENT_TEMPLATE_FILE))
                {
                    string[] fileTemplatesClientes = System.IO.Directory.GetFiles(ixsaNex.Pridabex.Biz.Consts.COMMON_CLIENT_TEMPLATE_FILE, "*.docx");

                    // Display names are the file names without extension in title case; for
                    // example, "ficha cliente.docx" is listed as "Ficha Cliente".
                    List<string> fileTemplates = fileTemplatesClientes
                        .Select(t => textInfo.ToTitleCase(System.IO.Path.GetFileNameWithoutExtension(t)))
                        .ToList();

                    if (fileTemplates.Any())
                    {
                        // The built-in "Ficha Técnica" option is put first only when at least one
                        // entry has a non-blank Valor.
                        if (fichaCliente.Any(t =>!string.IsNullOrWhiteSpace(t.Valor)))
                        {
                            fileTemplates.Insert(0, "Ficha Técnica");
                        }

                        TemplateSelectorEntity templateSelectorEntity = new TemplateSelectorEntity(fileTemplates);
                        bool? dialogResult = ModalWindowExtensions.CustomShowDialog(templateSelectorEntity);

                        // Nothing is printed unless the dialog returns true. Every selected
                        // template is then printed in turn.
                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            foreach (string templateSelected in templateSelectorEntity.SelectedTemplates)
                            {
                                if (templateSelected == "Ficha Técnica")
                                {
                                    controller.PrintDatosTecnicos(fichaCliente);
                                }
                                else
                                {
                                    // Maps the display name back to its file by comparing names
                                    // without regard to case, which undoes the title-casing. A
                                    // selection with no matching file is skipped.
                                    string fileTempale = fileTemplatesClientes.FirstOrDefault(f =>
                                        string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), templateSelected, System.StringComparison.OrdinalIgnoreCase));

                                    if (!string.IsNullOrEmpty(fileTempale))
                                    {
                                        WordTemplatePrint.GenerateDocument(controller.Cliente, fichaCliente, fileTempale, true);
                                    }
                                }
                            }
                        }

                        // Returning here stops the fallback below from also running once templates
                        // were offered, whether or not anything was printed.
                        return;
                    }
                }

                // Fallback path, used when there is no template directory or it has no .docx
                // files. Printing happens only if some entry has a value and the user confirms.
                if (!fichaCliente.Any(t => !string.IsNullOrWhiteSpace(t.Valor)))
                {
                    MessageBoxPridaBex.Show("No existen datos para imprimir", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionPrintClienteFichaTecnico, controller.Cliente.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {
                        controller.PrintDatosTecnicos(fichaCliente);
                    }
                }
            }
        }
        protected virtual bool PrintDatosTecnicosCommandCanExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            // Also excludes customers flagged IsClienteVarios.
            return controller != null && controller.Cliente != null && !controller.Cliente.IsClienteVarios;
        }

        public ICommand CreateFacturaCommand
        {
            get
            {
                if (_createFactura == null)
                {
                    _createFactura = new DelegateCommand(CreateFacturaCommandExecute, CreateFacturaCommandCanExecute);
                }

                return _createFactura;
            }
        }
        protected virtual void CreateFacturaCommandExecute()
        {
            try
            {
                ClienteController controller = this.Controller as ClienteController;

                // An invoice needs NIF, address, postal code, town and province. If any of these
                // is null or empty, the user is told the data is incomplete and no screen opens.
                if(string.IsNullOrEmpty(controller.Cliente.Nif) || string.IsNullOrEmpty(controller.Cliente.Domicilio) || string.IsNullOrEmpty(controller.Cliente.Cp) || string.IsNullOrEmpty(controller.Cliente.Poblacion) || string.IsNullOrEmpty(controller.Cliente.Provincia))
                {
                    MessageBoxPridaBex.Show(TextResources.CUSTOMER_MESSAGE_NEWINVOICE_INCOMPLETE_DATA, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                else
                {
                    // The invoice screen receives the customer ID under the key "clienteID" and is
                    // opened through PantallaController.
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("clienteID", controller.Cliente.ClienteID);
                    PantallaController.Show(typeof(FacturaController), parameters);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks or from opening the screen is shown as an error
                // message instead of propagating.
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }
        protected virtual bool CreateFacturaCommandCanExecute()
        {
            // Requires the Facturacion permission, a selected customer, and a customer ID that is
            // neither of the two Varios IDs.
            if (Security.IsUserAllowTo(SecurityPermission.Facturacion))
            {
                ClienteController controller = this.Controller as ClienteController;

                if (controller != null && controller.Cliente != null && controller.Cliente.ClienteID != Const.ClienteVariosHombre && controller.Cliente.ClienteID != Const.ClienteVariosMujer)
                {
                    return true;
                }
            }

            return false;
        }

        public ICommand CreatePresupuestoCommand
        {
            get
            {
                if (_createPresupuesto == null)
                {
                    _createPresupuesto = new DelegateCommand(CreatePresupuestoCommandExecute, CreatePresupuestoCommandCanExecute);
                }

                return _createPresupuesto;
            }
        }
        protected virtual void CreatePresupuestoCommandExecute()
        {
            try
            {
                ClienteController controller = this.Controller as ClienteController;

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Unlike the invoice, a quote has no address checks; the ID is passed under the
                // key "ClienteID".
                parameters.Add("ClienteID", controller.Cliente.ClienteID);
                PantallaController.Show(typeof(PresupuestoController), parameters);
            }
            catch (Exception ex)
            {
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }
        protected virtual bool CreatePresupuestoCommandCanExecute()
        {
            // Same rules as the invoice test, but with the Presupuesto permission.
            if (Security.IsUserAllowTo(SecurityPermission.Presupuesto))
            {
                ClienteController controller = this.Controller as ClienteController;

                if (controller != null && controller.Cliente != null && controller.Cliente.ClienteID != Const.ClienteVariosHombre && controller.Cliente.ClienteID != Const.ClienteVariosMujer)
                {
                    return true;
                }
            }

            return false;
        }

        public ICommand ModificarPuntuacionCommand
        {
            get
            {
                if (_modificarPuntuaciom == null)
                {
                    _modificarPuntuaciom = new DelegateCommand(ModificarPuntuacionExecute, ModificarPuntuacionCanExecute);
                }

                return _modificarPuntuaciom;
            }
        }
        protected virtual void ModificarPuntuacionExecute()
        {
            // The dialog opens without any customer argument.
            ModalWindowExtensions.CustomShowDialog(new ModificarPuntuacionClientes());
        }
        protected virtual bool ModificarPuntuacionCanExecute()
        {
            ClienteController controller = this.Controller as ClienteController;
            if (controller != null && controller.Cliente != null)
            {
                return true;
            }

            return false;
        }

        public ICommand PagoCuentaCommand
        {
            get
            {
                if (_pagoCuenta == null)
                {
                    _pagoCuenta = new DelegateCommand(PagoCuentaCommandExecute, PagoCuentaCommandCanExecute);
                }

                return _pagoCuenta;
            }
        }
        protected virtual void PagoCuentaCommandExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller == null || controller.Cliente == null)
            {
                return;
            }

            // Before the payment dialog, a non-zero balance is reported. A negative balance is
            // shown as its positive value; for example, a Saldo of -25 prints 25 formatted as
            // currency. A positive balance is shown as is. A null or zero balance shows nothing.
            if (controller.Cliente.Saldo.HasValue)
            {
                if (controller.Cliente.Saldo.Value < 0)
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.InfoClienteMoroso, controller.Cliente.Nombre, controller.Cliente.Apellidos, (0 - controller.Cliente.Saldo.Value).ToString("c")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }

                if (controller.Cliente.Saldo.Value > 0)
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.InfoClienteCuenta, controller.Cliente.Nombre, controller.Cliente.Apellidos, controller.Cliente.Saldo.Value.ToString("c")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }

            ModalWindowExtensions.CustomShowDialog(new PagoCliente(controller.Cliente));

            ClienteRowKey key = new ClienteRowKey() { ClienteID = controller.Cliente.ClienteID };
            // Reloads the customer after the dialog closes, so the balance and the availability
            // tests reflect any payment made.
            controller.ActualizaDatos(key);
        }
        protected virtual bool PagoCuentaCommandCanExecute()
        {
            ClienteController controller = this.Controller as ClienteController;

            if (controller != null && controller.Cliente != null)
            {
                // Payment is offered only to customers other than the two Varios IDs, and only
                // while CheckIfCajaOpened returns a value other than 0.
                if (!controller.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) && !controller.Cliente.ClienteID.Equals(Const.ClienteVariosMujer))
                {
                    if (controller.CheckIfCajaOpened() == 0)
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes the base edit commands first, then each customer command whose property has
        /// been read.
        /// </summary>
        public override void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();

            _createTicketCliente?.RaiseCanExecuteChanged();
            _viewServiciosPendientes?.RaiseCanExecuteChanged();
            _enviarSms?.RaiseCanExecuteChanged();
            _crearCita?.RaiseCanExecuteChanged();
            _enviarEmail?.RaiseCanExecuteChanged();
            _printDatosTecnicos?.RaiseCanExecuteChanged();
            _createPresupuesto?.RaiseCanExecuteChanged();
            _createFactura?.RaiseCanExecuteChanged();
            _modificarPuntuaciom?.RaiseCanExecuteChanged();
            _pagoCuenta?.RaiseCanExecuteChanged();
        }

        #endregion

    }
}
