/*
 * Edits a general discount for the current ticket. The bound value is rounded to two decimals. The
 * close command writes it to the ticket and raises Close only when it lies between 0 and 100;
 * otherwise it shows a localized message and the dialog stays open.
 */
using Pridabex.Windows.Source;
using System;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    public class DescuentoGeneralViewModel : ViewModelBase
    {
        private double _descuento;
        private ICommand _closeCommand;

        public double Descuento
        {
            get
            {
                return _descuento;
            }

            set
            {
                // Rounds half to even at two decimals, so 0.125 becomes 0.12 and 0.375 becomes
                // 0.38.
                _descuento = Math.Round(value, 2, MidpointRounding.ToEven);
                OnPropertyChanged("Descuento");
            }
        }

        public DescuentoGeneralViewModel(double descuento)
        {
            // Assigns the field directly, so the initial value is neither rounded nor announced.
            _descuento = descuento;
        }

        public new event EventHandler Close;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(CloseCommandExecute)); }
        }

        private void CloseCommandExecute()
        {
            if (Descuento >= 0 && Descuento <= 100)
            {
                TicketManager.Current.CurrentTicket.DescuentoGeneral = Descuento;

                Close?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.Ticket_DescuentoNoValido, "Pridabex");
            }
        }
    }
}
