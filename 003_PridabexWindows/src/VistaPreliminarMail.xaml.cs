/*
 * Shows a dialog previewing an order (Pedido): LoadData copies its buyer, supplier, totals and
 * lines into the XAML controls, and the dialog holds the order's HTML body in _cuerpo. On accept,
 * btnAceptar_Click asks for confirmation, rebuilds the body from an XSL resource if a comment was
 * typed, and then prints it through an HTML COM document, mails it on a BackgroundWorker, or both,
 * depending on the check boxes and the state passed in. The recipient box forces upper case and
 * decides whether mail can be chosen. Errors are logged, and most close the dialog with
 * DialogResult false.
 */
using ixsaNex.Pridabex.Biz;
using Pridabex.Biz.Logging;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Localization;
using mshtml;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for VistaPreliminarMail.xaml
    /// </summary>
    public partial class VistaPreliminarMail
    {

        /// <summary>
        /// Supplier name and order date; they are read only to build the mail subject and are set
        /// only through the public properties.
        /// </summary>
        private string proveedorNombre;
        private string fechaPedido;
        /// <summary>
        /// HTML that is printed and mailed; it starts as the constructor argument and is replaced
        /// when a comment is added.
        /// </summary>
        private string _cuerpo;
        private Int32 _estado;
        private Pedido _pedido;

        /// <summary>
        /// Fields are set before InitializeComponent, and LoadData runs after it because it writes
        /// to named controls. A null pedido makes LoadData throw.
        /// </summary>
        public VistaPreliminarMail(Int32 estado,string cuerpo,Pedido pedido)
        {
            _cuerpo = cuerpo;
            _pedido = pedido;
            _estado = estado;
            InitializeComponent();
            txtDestinatario.Visibility = System.Windows.Visibility.Visible;
            // When estado is 3, both print and mail are checked and locked, so the user cannot
            // turn either off.
            if (estado == 3)
            {
                cbImprimir.IsEnabled = cbMail.IsEnabled = false;
                cbImprimir.IsChecked = cbMail.IsChecked = true;
            }
            txtDestinatario.Focus();
            LoadData();
        }

        private string codificar(string html)
        {
            // Each character above 127 becomes a decimal reference; for example "ñ" (241) becomes
            // "&#241;". ASCII passes through unchanged. A null input throws.
            String str = "";
            foreach (char c in html.ToCharArray())
            {
                if (Convert.ToInt32(c) > 127)
                    str = str + "&#" + Convert.ToInt32(c).ToString() + ";";
                else
                    str = str + c;
            }
            return str;
        }

        public string FechaPedido
        {
            get
            {
                return fechaPedido;
            }
            set
            {
                fechaPedido = value;
            }
        }

        public string ProveedorNombre
        {
            get
            {
                return proveedorNombre;
            }
            set
            {
                proveedorNombre = value;
            }
        }

        private void btnAceptar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBoxPridaBex.Show(TextResources.QuestionSendPedido, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);          
                if (result == MessageBoxResult.Yes)
                {
                    // The body is regenerated only for a non-empty comment; otherwise the HTML
                    // passed to the constructor is used as is.
                    if (coment.Text.Length > 0)
                    {
                        if (_pedido != null)
                        {
                            _pedido.Comentario = coment.Text.ToString();
                        }
                        _cuerpo = Service.Notification.CreateNotificationFromXslString(_pedido, Pridabex.Windows.Properties.Resources.MailProveedor);
                    }
                    
                    // When estado is 3, only printing runs even though mail is checked, and
                    // DialogResult is not set here, so the window stays open.
                    if (_estado != 3)
                    {
                        if (cbMail.IsChecked == true || cbImprimir.IsChecked == true)
                        {
                            if (cbImprimir.IsChecked == true) ImprimirPedido();
                            if (cbMail.IsChecked == true) EnviarMail(_cuerpo,txtDestinatario.Text);
                            // ImprimirPedido sets DialogResult to false on failure, and this check
                            // keeps that result instead of overwriting it with true. Mail runs in
                            // the background, so the dialog can close before the send finishes.
                            if (DialogResult == null) DialogResult = true;
                        }
                        else
                        {
                            // With neither option checked, estado 1 still accepts the order, while
                            // any other state only warns and leaves the dialog open.
                            if (_estado == 1)
                            {
                                MessageBoxPridaBex.Show("Se realizará el pedido sin enviar ni imprimir documentos.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                                DialogResult = true;
                            }
                            else
                            {
                                MessageBoxPridaBex.Show("Atención, no se ha elegido opción!", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                    }
                    else
                    {
                        ImprimirPedido();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the flow, including from the XSL rebuild, is logged and closes
                // the dialog with false.
                Logger.Instance.Error(ex, "VistaPreliminarMail->AceptarClick");     
                ShowSendMsgError("Ha ocurrido un error al enviar el pedido", System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        private void ImprimirPedido()
        {
            try
            {
                // Creates an HTML document object from a COM class id and writes the body into it.
                // close() ends the write stream so the content is complete before the Print
                // command runs.
                Type documentType = Type.GetTypeFromCLSID(new Guid("25336920-03F9-11CF-8FD0-00AA00686F13"));
                IHTMLDocument2 document = (IHTMLDocument2)(HTMLDocument)Activator.CreateInstance(documentType);
                document.write(new object[] { _cuerpo });
                document.close();
                document.defaultCharset = "utf-8";
                document.execCommand("Print", false, null);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "VistaPreliminarMail->ImprimirPedido");
                ShowSendMsgError("Error al imprimir", System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Assigning Text moves the caret and raises TextChanged again; the second pass sees text
        /// already in upper case and stops. For example, "ab|c" with the caret at 2 becomes "AB|C"
        /// with the caret still at 2.
        /// </summary>
        private void txtDestinatario_TextChanged(object sender, TextChangedEventArgs e)
        {
            int caret = txtDestinatario.CaretIndex;
            string upper = txtDestinatario.Text.ToUpper();
            if (upper != txtDestinatario.Text)
            {
                txtDestinatario.Text = upper;
                txtDestinatario.CaretIndex = caret;
            }
            cbMail.IsEnabled = txtDestinatario.Text.Length > 8 && !string.IsNullOrEmpty(Parameters.Default.UserMail.Trim());
        }

        /// <summary>
        /// The send runs on a worker thread so the dialog does not block; the result is reported
        /// when the worker completes.
        /// </summary>
        private void EnviarMail(string mensaje,string mail)
        {
            BackgroundWorker back = new BackgroundWorker();
            MessageBoxPridaBex.Show("Se va a enviar el pedido al email del proveedor escogido.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            back.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                try
                {
                    NotificationService servicioNotificacion = new NotificationService();
                    // A missing sender account is reported by setting Cancel, which reaches the
                    // completed handler as e.Cancelled. Without this, the send would be attempted
                    // with no account.
                    if (Parameters.Default.UserMail != "")
                    {
                        // An empty recipient falls back to the sender's own address. The subject
                        // joins "Pedido", the supplier name and the date with single spaces.
                        servicioNotificacion.SendHtml(mail.Length > 0 ? mail : Parameters.Default.UserMail,
                                       "Pedido" + " " + proveedorNombre + " " + fechaPedido,
                                        mensaje);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex, "VistaPreliminarMail->EnviarMail");
                    // Rethrowing passes the exception to RunWorkerCompleted as e.Error, which
                    // shows the send failure message.
                    throw;
                }
            };

            // Runs on the UI thread that started the worker, so the messages are shown here: a
            // window cannot be created on the worker thread.
            back.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Cancelled)
                    MessageBoxPridaBex.Show("No tiene configurada la cuenta de correo electrónico.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                else if (e.Error != null)
                    MessageBoxPridaBex.Show("Ha ocurrido un error al enviar el Correo", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                else
                    MessageBoxPridaBex.Show(
                           "Se han enviado el mensaje correctamente",
                           "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            };

            back.RunWorkerAsync();

        }

        /// <summary>
        /// Shows the message first, then sets DialogResult to false, which closes the dialog with a
        /// failure result.
        /// </summary>
        private void ShowSendMsgError(string message, System.Windows.Forms.MessageBoxIcon icon)
        {
            MessageBoxPridaBex.Show(message, "Pridabex",
                  System.Windows.Forms.MessageBoxButtons.OK, icon);
            Thread.Sleep(300);
            DialogResult = false;
        }

        private void LoadData()
        {

            nombre.Text = _pedido.Nombre;
            cif.Text = _pedido.Cif;
            direccion.Text = _pedido.Direccion;
            cp.Text = _pedido.Cp;
            telefono.Text = _pedido.Telefono;
            NombreProveedor.Text = _pedido.NombreProveedor;
            CifProveedor.Text = _pedido.CifProveedor;
            ContactoProveedor.Text = _pedido.ContactoProveedor;
            DireccionProveedor.Text = _pedido.DireccionProveedor;
            MailProveedor.Text = _pedido.MailProveedor;
            TelefonoProveedor.Text = _pedido.TelefonoProveedor;
            baseImponible.Text = _pedido.BaseImponible;
            totalIva.Text = _pedido.ImpuestoRE;
            total.Text = _pedido.Total;
            // Order lines are bound directly as the list's item source, so the list shows the same
            // collection the order holds.
            lstPedidos.ItemsSource = _pedido.Lineas;
        }

        /// <summary>
        /// The comment box is usable only while print or mail is checked; unchecking both clears
        /// it, so an old comment is not applied when the order is accepted.
        /// </summary>
        private void Options_Checked(object sender, RoutedEventArgs e)
        {
            if (cbMail.IsChecked == false && cbImprimir.IsChecked == false)
            {
                coment.IsEnabled = false;
                coment.Clear();
            }
            else
            {
                coment.IsEnabled = true;
            }
        }

    }
}
