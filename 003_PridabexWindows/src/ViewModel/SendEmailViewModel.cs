/*
 * Backs a send-email dialog. The constructor fills the address, subject and body, and
 * SendEmailCommand sends them through Service.Notification.SendHtml on a thread-pool thread.
 * IsLoading drives LoadingVisibility and, together with _isSended, whether the command can run. On
 * success a notice is shown on the UI thread and IsDialogClose is set to true. On failure an error
 * is shown and the command becomes available again.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    public class SendEmailViewModel : ViewModelBase
    {
        #region Fields

        private DelegateCommand _sendEmailCommand;
        private Boolean _isLoading;
        private Boolean? _blnIsDialogClose;
        private Boolean _isSended;
        private String _message;
        private String _originalMessage;

        #endregion Fields

        #region Constructor

        public SendEmailViewModel(string email, string subject, string message)
        {
            ToEmail = email ?? string.Empty;
            Subject = subject ?? string.Empty;
            Message = message ?? string.Empty;
            _isSended = false;
            _isLoading = false;
        }

        #endregion

        #region Propiedades

        public string Document { get; set; }

        public string ToEmail { get; set; }

        public string Subject { get; set; }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // The first non-empty value becomes the reference text. A value equal to that text
                // plus exactly two more characters is stored as the reference text. Any other
                // value loses its last two characters, or becomes empty when shorter than three.
                // For example, the constructor passing "Hola" stores "Ho", while "Hola" followed
                // by two characters stores "Hola".
                if (string.IsNullOrEmpty(_originalMessage))
                {
                    _originalMessage = value;
                }

                if (_originalMessage.Equals(value.Substring(0, (value.Length >= 0 && value.Length <= 2) ? 0 : value.Length - 2)))
                {
                    _message = _originalMessage;
                }
                else
                {
                    _message = value.Substring(0, (string.IsNullOrEmpty(value) || value.Length < 3) ? 0 : value.Length - 2);
                }

                OnPropertyChanged("Message");
            }
        }

        private Boolean IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                // Only LoadingVisibility is notified. Command availability is refreshed by the
                // explicit RaiseCanExecuteChanged calls.
                OnPropertyChanged("LoadingVisibility");
            }
        }

        public Visibility LoadingVisibility
        {
            get { return !_isLoading ? Visibility.Hidden : Visibility.Visible; }
        }

        public Boolean? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        #endregion

        #region Command

        public ICommand SendEmailCommand
        {
            get
            {
                return _sendEmailCommand ??
                       (_sendEmailCommand = new DelegateCommand(SendEmailCommandExecute, SendEmailCommandCanExecute));
            }
        }

        private void SendEmailCommandExecute(object obj)
        {
            // Setting IsLoading before queueing disables the command at once, so a second click
            // cannot start a second send.
            IsLoading = true;
            if (_sendEmailCommand != null)
            {
                _sendEmailCommand.RaiseCanExecuteChanged();
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    Service.Notification.SendHtml(ToEmail, Subject, Message);
                    _isSended = true;
                    IsLoading = false;
                    if (_sendEmailCommand != null)
                    {
                        _sendEmailCommand.RaiseCanExecuteChanged();
                    }

                    // Dispatcher.Invoke blocks until the message box is closed, so IsDialogClose
                    // becomes true only after the user dismisses the notice.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBoxPridaBex.Show(
                            TextResources.EmailExito,
                            "Pridabex",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                    });
                    IsDialogClose = true;
                }
                catch (Exception)
                {
                    // Any exception from sending lands here. _isSended stays false, so once
                    // IsLoading is cleared the command can run again for a retry.
                    IsLoading = false;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBoxPridaBex.Show(
                            TextResources.EmailError,
                            "Pridabex",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Exclamation);
                    });

                    if (_sendEmailCommand != null)
                    {
                        _sendEmailCommand.RaiseCanExecuteChanged();
                    }
                }
            });
        }

        private bool SendEmailCommandCanExecute(object arg)
        {
            // For example, during a send IsLoading is true and the result is false. After a
            // success, _isSended keeps it false from then on.
            return !IsLoading && !_isSended;
        }

        #endregion
    }
}
