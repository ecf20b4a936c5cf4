using System.Windows;

namespace Pridabex.Windows.View
{
    /// <summary>
    /// Asks for the comment printed on the cash-box closing ticket (CajaCierreViewModel).
    /// Cancelling returns false and the ticket is printed with no comment.
    /// </summary>
    public partial class DialogTicketComment : Window
    {
        public DialogTicketComment()
        {
            this.InitializeComponent();
            txtComentario.Focus();
        }

        public string ResponseText
        {
            get { return txtComentario.Text; }
        }

        private void BtnAceptarClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
