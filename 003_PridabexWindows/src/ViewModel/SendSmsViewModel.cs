/*
 * Backs the SMS dialog: the constructor fills the recipients and the message and starts reading
 * the balance in the background, and the view binds to the counts and commands. Destinatario and
 * Mensaje each also raise the change of the count derived from them, CantidadSMS or
 * CantidadCaracteres. Enviar checks the message, the numbers and the cloud login, sends to the
 * numbers one at a time, shows one message box with the outcome, and sets IsDialogClose to true
 * only on success.
 */
using ixsaNex.Pridabex.Biz;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client;
using Pridabex.Windows.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Sends one SMS to each number of Destinatario (separated by commas or semicolons) through the
    /// cloud account, which charges its SMS credit. With appointment data the message starts as the
    /// SMS template of the settings with {cliente:fecha}, {cliente:hora} and {cliente:servicio}
    /// filled in.
    /// </summary>
    public class SendSmsViewModel : ViewModelBase
    {
        /// <summary>
        /// Characters of one SMS; a longer message is refused.
        /// </summary>
        public const int MaxCaracteres = 160;

        private string _destinatario;
        private string _mensaje;
        private decimal? _saldo;
        private bool? _isDialogClose;
        private ICommand _enviarCommand;
        private ICommand _clearCommand;

        public SendSmsViewModel(string telefonoMovil, Dictionary<string, string> datos)
        {
            _destinatario = telefonoMovil ?? string.Empty;
            _mensaje = string.Empty;
            if (datos != null)
            {
                // Only the keys given are replaced: with datos {"hora": "10:30"} the template text
                // "{cliente:hora}" becomes "10:30", and any other placeholder stays as written. A
                // null template gives an empty message.
                _mensaje = Parameters.Default.TextoSMS ?? string.Empty;
                foreach (var dato in datos)
                    _mensaje = _mensaje.Replace("{cliente:" + dato.Key + "}", dato.Value);
            }
            // LoadSaldo is async void, so the constructor returns before the balance arrives, and
            // Saldo raises its change when it does.
            LoadSaldo();
        }

        public string Destinatario
        {
            get { return _destinatario; }
            set
            {
                _destinatario = value ?? string.Empty;
                OnPropertyChanged("Destinatario");
                // CantidadSMS is derived from Destinatario, so its binding must be told here as
                // well.
                OnPropertyChanged("CantidadSMS");
            }
        }

        public string Mensaje
        {
            get { return _mensaje; }
            set
            {
                _mensaje = value ?? string.Empty;
                OnPropertyChanged("Mensaje");
                OnPropertyChanged("CantidadCaracteres");
            }
        }

        /// <summary>
        /// The SMS credit left on the cloud account; null when it could not be read.
        /// </summary>
        public decimal? Saldo
        {
            get { return _saldo; }
            private set
            {
                _saldo = value;
                OnPropertyChanged("Saldo");
            }
        }

        public int CantidadSMS
        {
            get { return Numeros.Count; }
        }

        public int CantidadCaracteres
        {
            get { return _mensaje.Length; }
        }

        public int TotalCaracteres
        {
            get { return MaxCaracteres; }
        }

        public bool? IsDialogClose
        {
            get { return _isDialogClose; }
            private set
            {
                _isDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public ICommand ClearCommand
        {
            // Clearing goes through the property so that CantidadSMS is refreshed too; the message
            // is kept.
            get { return _clearCommand ?? (_clearCommand = new DelegateCommand(() => Destinatario = string.Empty)); }
        }

        public ICommand EnviarCommand
        {
            get { return _enviarCommand ?? (_enviarCommand = new DelegateCommand(Enviar)); }
        }

        private List<string> Numeros
        {
            // Computed on each read: "111; ,222" splits into "111", " " and "222", Trim turns the
            // middle entry empty and Where drops it, so the count is 2.
            get { return _destinatario.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0).ToList(); }
        }

        private async void LoadSaldo()
        {
            try
            {
                // Without the cloud login no call is made and Saldo stays null, the same as when
                // the call throws.
                if (ConnectedServicesDevice.Instance.IsAuthenticate)
                    Saldo = await ConnectedServicesDevice.Instance.Resolve<ISms>().GetBalanceAsync();
            }
            catch (Exception)
            {
                // The balance stays unknown; sending reports its own errors.
            }
        }

        /// <summary>
        /// The window closes only when every number was sent.
        /// </summary>
        private async void Enviar()
        {
            string error = null;
            // The checks run in order and the first failing one sets the message: a blank message
            // or no number both give SMSSinTexto, and a 161-character message gives
            // ErrorCaracteteresSMS.
            if (string.IsNullOrWhiteSpace(_mensaje) || Numeros.Count == 0)
                error = TextResources.SMSSinTexto;
            else if (_mensaje.Length > MaxCaracteres)
                error = TextResources.ErrorCaracteteresSMS;
            else if (!ConnectedServicesDevice.Instance.IsAuthenticate)
                error = TextResources.SendSMS_NoAuthWebServices;

            if (error == null)
            {
                try
                {
                    // Numbers are sent one after another; an exception stops the loop, so the
                    // numbers before the failing one were already sent, and the dialog stays open.
                    foreach (string numero in Numeros)
                        await new NotificationService().SendSMSAsync(_mensaje, numero);
                }
                catch (Exception)
                {
                    error = TextResources.SMSNoEnviado;
                }
            }

            MessageBoxPridaBex.Show(error ?? TextResources.SMSEnviado, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                error == null ? System.Windows.Forms.MessageBoxIcon.Information : System.Windows.Forms.MessageBoxIcon.Warning);
            if (error == null)
                IsDialogClose = true;
        }
    }
}
