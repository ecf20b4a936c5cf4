/*
 * Opens an email editor bound to a SendEmailViewModel built from the address, subject and message.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Editor del email
    /// </summary>
    public partial class SendEmailView : Window
    {
        /// <summary>
        /// Address only; subject and message are passed as null.
        /// </summary>
        public SendEmailView(string email): this(email, null, null)
        {}

        public SendEmailView(string email, string subject, string message)
        {
            InitializeComponent();

            var oModel = new SendEmailViewModel(email, subject, message);

            DataContext = oModel;
        }
    }
}
