/*
 * Backs a dialog that edits the sale price of one product row or one service row. The constructor
 * copies the price and its min/max bounds from whichever row is given, and a service row overrides
 * a product row when both are passed. Amounts set from the view are held to two decimals by
 * Importe. CloseCommand checks the amount against the row's bounds, writes it back to that row and
 * raises Close, or shows an error message.
 */
namespace Pridabex.Windows.ViewModel
{
    using ixsaNex.Pridabex.Data.Entities;
    using Pridabex.Windows.Localization;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    public class PrecioVentaViewModel : ViewModelBase
    {
        private ProductoRow _producto;
        private ServicioRow _servicio;
        private decimal? _importe;
        private readonly decimal? _pvpMin;
        private readonly decimal? _pvpMax;
        /// <summary>
        /// Both visibility flags come from the same MostrarPrecios setting, so the min and max
        /// labels are always shown or hidden together.
        /// </summary>
        private readonly bool _isPvpMinVisible;
        private readonly bool _isPvpMaxVisible;
        private ICommand _closeCommand;

        public Visibility PvpMinVisibility
        {
            get
            {
                if (_isPvpMinVisible == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility PvpMaxVisibility
        {
            get
            {
                if (_isPvpMaxVisible == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public decimal? Importe
        {
            get { return _importe; }
            // A null value is ignored, so the previous amount stays in place.
            set
            {
                if (value.HasValue)
                {
                    decimal importeNew = decimal.Round(value.Value, 2);
                    // Comparing string lengths detects an input that carried more than two
                    // decimals, or trailing zeros past the second. For example, 2.345 rounds to
                    // 2.34, and its length goes from 5 to 4.
                    if (importeNew.ToString().Length != value.Value.ToString().Length)
                    {
                        // This gives the same result as the rounding above, because decimal.Round
                        // defaults to ToEven. Only this branch raises the change notification, so
                        // the view can redisplay the trimmed value.
                        _importe = decimal.Round(value.Value, 2, MidpointRounding.ToEven);
                        OnPropertyChanged("Importe");
                        return;
                    }
                    _importe = value;
                }
            }
        }

        public string Simbolo
        {
            get
            {
                // With no second currency configured, no symbol is shown. Otherwise the symbol
                // comes from the current UI culture, not from the configured currency.
                if (string.IsNullOrEmpty(Parameters.Default.SegundaMoneda))
                {
                    return string.Empty;
                }
                return Thread.CurrentThread.CurrentUICulture.NumberFormat.CurrencySymbol;
            }
        }

        public decimal? PVPMax
        {
            get { return _pvpMax; }
        }

        public decimal? PVPMin
        {
            get { return _pvpMin; }
        }

        public ProductoRow Producto
        {
            get { return _producto; }
            set { _producto = value; }
        }

        public ServicioRow Servicio
        {
            get { return _servicio; }
            set { _servicio = value; }
        }

        public PrecioVentaViewModel(ProductoRow productoRow, ServicioRow servicioRow)
        {
            if (Parameters.Default.MostrarPrecios == false)
            {
                _isPvpMinVisible = false;
                _isPvpMaxVisible = false;
            }
            else
            {
                _isPvpMinVisible = true;
                _isPvpMaxVisible = true;
            }

            if (productoRow != null)
            {
                _producto = productoRow;
                _importe = _producto.Pvp;
                _pvpMin = _producto.PvpMin;
                _pvpMax = _producto.PvpMax;
            }

            // This runs after the product branch, so when both rows are given, the service's price
            // and bounds replace the product's.
            if (servicioRow != null)
            {
                _servicio = servicioRow;
                _importe = _servicio.Pvp;
                _pvpMin = _servicio.PvpMin;
                _pvpMax = _servicio.PvpMax;
            }
        }

        public event EventHandler Close;

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // The command is created on first access and cached, so bindings always
                    // receive the same instance.
                    _closeCommand = new DelegateCommand(this.CloseCommandExecute);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// The product is used only when no service is given. With no amount, the dialog stays open
        /// and no message is shown. With neither row, it simply closes.
        /// </summary>
        private void CloseCommandExecute()
        {
            if (_producto != null && _servicio == null)
            {
                if (Importe != null)
                {
                    // The bounds are inclusive: with a min of 10 and a max of 20, an amount of 20
                    // is accepted and 20.01 is rejected.
                    if ((Importe >= _producto.PvpMin) && (Importe <= _producto.PvpMax))
                    {
                        // The row is changed only after validation passes, so a rejected amount
                        // leaves the row untouched.
                        _producto.Pvp = (decimal)Importe;
                        if (Close != null)
                        {
                            Close(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorPrecioVenta, "Pridabex");
                    }
                }
                return;
            }

            if (_servicio != null)
            {
                if (Importe != null)
                {
                    // The same inclusive range check as for the product, but against the service
                    // row's own bounds.
                    if ((Importe >= _servicio.PvpMin) && (Importe <= _servicio.PvpMax))
                    {
                        _servicio.Pvp = (decimal)Importe;
                        if (Close != null)
                        {
                            Close(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorPrecioVenta, "Pridabex");
                    }
                }
                return;
            }
            // Reached only when neither row was supplied.
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }
    }
}
