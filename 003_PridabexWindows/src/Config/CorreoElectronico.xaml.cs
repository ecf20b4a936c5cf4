/*
 * Backs a settings page for the outgoing mail account and the email text template, reading and
 * writing the shared Parameters.Default object that is also the page's DataContext. Leaving the
 * user box looks up the SMTP server for the address's domain and fills in the server and port. The
 * validate button runs ValidacionEmail, which switches between a locked mode for a saved account
 * and an editable mode for registering one. The _modificando flag sets that mode, and
 * UpdateControlsMode must run after each change to it so the controls match. Template edits are
 * copied into Parameters.Default.TextoEmail as they happen.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Service = Pridabex.Windows.Service;

namespace Pridabex.Windows.Config
{
    /// <summary>
    /// Lógica de interacción para CorreoElectronico.xaml
    /// </summary>
    public partial class CorreoElectronico : Page
    {
        /// <summary>
        /// True while a saved account is shown locked; the validate button then offers to unlock it
        /// instead of registering.
        /// </summary>
        private bool _modificando;
        private bool ssl = true;
        /// <summary>
        /// Last row returned by the server lookup in CompruebaEmail.
        /// </summary>
        private ServidoresSMTPRow sSMTPr;

        public CorreoElectronico()
        {
            InitializeComponent();
            DataContext = Parameters.Default;
            this.cbSsl.IsChecked = Parameters.Default.ActivarSsl;
            // A stored address with '@' and '.' means an account already exists, so the page opens
            // locked.
            if (Parameters.Default.UserMail.Length > 0 && Parameters.Default.UserMail.Contains("@") && Parameters.Default.UserMail.Contains("."))
            {
                _modificando = true;
            }
            this.IsTemplate.IsChecked = Parameters.Default.IsTextoEmail;
            // Cleared first so the stored template is appended to an empty document.
            this.txtPlantillaEmail.pridabexRichTextBox.Document = "";
            this.txtPlantillaEmail.pridabexRichTextBox.Document += Parameters.Default.TextoEmail;
            UpdateControlsMode();
        }

        private void btValidar_Click(object sender, RoutedEventArgs e)
        {
            // Queued on the dispatcher at Normal priority, so validation and its message boxes run
            // after the click handler returns.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
 {
     ValidacionEmail();
     return null;
 }), null);
        }

        private void txtUsuario_LostFocus(object sender, RoutedEventArgs e)
        {
            CompruebaEmail(txtUsuario.Text);
        }

        public void CompruebaEmail(string Email)
        {
            int indexArroba = Email.IndexOf('@');
            int indexPunto = Email.LastIndexOf('.');

            string resultado;
            string extension;
            string host;
            try
            {
                // With no '@', indexArroba is -1, so the whole address is used as the domain.
                resultado = Email.ToLower().Substring(indexArroba + 1, Email.Length - (indexArroba + 1));

                int indexpuntohost = resultado.LastIndexOf('.');

                // With no '.' in the domain, indexpuntohost is -1, the start index becomes -1 and
                // Substring throws, which lands in the catch.
                extension = resultado.Substring(resultado.Length - (resultado.Length - indexpuntohost));
                host = resultado.Remove(resultado.Length - extension.Length);

                sSMTPr = Service.Centro.GetServidorSMTPByNombre(host);
                // A row with a null NombreServidor counts as not found, and the fields are cleared
                // so stale values don't remain.
                if (sSMTPr.NombreServidor == null)
                {
                    this.txtServidorSMTP.Clear();
                    this.txtPuerto.Clear();
                    this.txtUsuario2.Clear();
                }
                else
                {
                    this.txtServidorSMTP.Text = sSMTPr.Servidor;
                    this.txtPuerto.Text = sSMTPr.Puerto.ToString();
                    this.txtUsuario2.Text = this.txtUsuario.Text;
                    this.txtPassword.Focus();
                }
            }
            catch (Exception)
            {
                host = Email;
                if (host.Length == 0)
                {
                    this.txtServidorSMTP.Clear();
                    this.txtPuerto.Clear();
                }
            }
        }

        public void ValidacionEmail()
        {
            try
            {
                // Registration path: check the fields, test and save the account, lock the page,
                // then restart the application.
                if (!_modificando)
                {
                    if (DatosCorrectos())
                    {
                        Dictionary<string, string> values = new Dictionary<string, string>();
                        Service.Notification.CreateNotificationFromXsl(values, Properties.Resources.Bienvenido);
                        ssl = cbSsl.IsChecked == true;
                        // The password is encrypted before it is passed on. The port text must
                        // parse as an integer, or the catch below reports the error.
                        Service.Notification.TestandSaveConfiguration(txtUsuario.Text, txtUsuario2.Text, Source.Security.Encrypt(txtPassword.Password), txtServidorSMTP.Text, Convert.ToInt32(txtPuerto.Text), ssl);
                        _modificando = true;
                        UpdateControlsMode();
                        MessageBoxPridaBex.Show(Localization.TextResources.InfoRegistroMail, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        if (MessageBoxPridaBex.Show(Localization.TextResources.InfoReiniciar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk) == MessageBoxResult.OK)
                        {
                            // Shuts down WPF first, then asks Windows Forms to start a fresh
                            // instance.
                            System.Windows.Application.Current.Shutdown();
                            System.Windows.Forms.Application.Restart();
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    var result = MessageBoxPridaBex.Show(Localization.TextResources.QuestionRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (MessageBoxResult.Yes == result)
                    {
                        _modificando = false;
                        UpdateControlsMode();
                    }
                }
            }
            catch (Exception)
            {
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistroMail, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                // Clears the flag so the next click takes the registration path again.
                _modificando = false;
            }
        }

        /// <summary>
        /// Locks the user, server and port boxes and disables the password box while _modificando
        /// is set, and labels the button Modificar or Validar to match.
        /// </summary>
        private void UpdateControlsMode()
        {
            bool readOnly = false;
            readOnly = _modificando;
            txtUsuario.IsReadOnly = readOnly;
            txtPassword.IsEnabled = !readOnly;
            txtServidorSMTP.IsReadOnly = readOnly;
            txtPuerto.IsReadOnly = readOnly;

            btRegistrar.Content = _modificando ? Localization.TextResources.Modificar : Localization.TextResources.Validar;
        }

        private bool DatosCorrectos()
        {
            if (!string.IsNullOrEmpty(txtUsuario.Text) &&
                !string.IsNullOrEmpty(txtPassword.Password) &&
                !string.IsNullOrEmpty(txtServidorSMTP.Text) &&
                !string.IsNullOrEmpty(txtPuerto.Text) &&
                txtUsuario.Text.Length > 6 &&
                txtUsuario.Text.Contains("@") &&
                txtUsuario.Text.Contains("."))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void cbSsl_Click(object sender, RoutedEventArgs e)
        {
            // Writes the setting right away. ValidacionEmail reads the checkbox itself when it
            // saves.
            Parameters.Default.ActivarSsl = cbSsl.IsChecked.Value;
        }

        private void DeterminadoClick(object sender, RoutedEventArgs e)
        {
            // Flips the stored flag and sets the checkbox from the new value, so the setting
            // decides the state, not the click.
            if (Parameters.Default.IsTextoEmail)
            {
                Parameters.Default.IsTextoEmail = false;
                IsTemplate.IsChecked = false;
            }
            else
            {
                Parameters.Default.IsTextoEmail = true;
                IsTemplate.IsChecked = true;
            }
        }

        private void NombreClick(object sender, RoutedEventArgs e)
        {
            // Appends a placeholder token to the template and saves the whole text. The other Add
            // handlers do the same with their own tokens.
            txtPlantillaEmail.pridabexRichTextBox.Document += "{cliente:nombre}";
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }

        private void AddFechaClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaEmail.pridabexRichTextBox.Document += "{cliente:fecha}";
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }

        private void AddHoraClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaEmail.pridabexRichTextBox.Document += "{cliente:hora}";
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }

        private void AddServicioClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaEmail.pridabexRichTextBox.Document += "{cliente:servicio}";
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }

        private void PlantillaEmailChanged(object sender, EventArgs e)
        {
            // Keeps TextoEmail in step with edits that don't come from the token buttons.
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }

        private void txtPlantillaEmail_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Copies the text again on each key release.
            Parameters.Default.TextoEmail = txtPlantillaEmail.pridabexRichTextBox.Document;
        }
    }
}
