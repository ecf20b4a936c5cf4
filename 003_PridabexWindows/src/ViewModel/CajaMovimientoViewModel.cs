/*
 * Records a cash-in or cash-out movement for the current till. The constructor picks the income or
 * withdrawal concept list from SistemaCache and preselects its first entry. The view binds to the
 * amount, to the concept view and to a local or second-currency toggle. AcceptChangesCommand
 * validates the input and warns when a withdrawal is counted as exceeding the till. It then stores
 * the movement with a sign set by direction and opens the cash drawer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace Pridabex.Windows.ViewModel {
    internal class CajaMovimientoViewModel : ViewModelBase {
        #region Fields

        private bool? _blnIsDialogClose;
        /// <summary>
        /// Set once at construction: true means income and false means withdrawal. It decides both
        /// the concept list and the sign of the stored amount.
        /// </summary>
        private readonly bool _ingreso;
        private decimal _importe;
        private CajaMovimientoConceptoRow _selectedItem;
        private bool _isLocal;
        private bool _isSegundaMoneda;

        private readonly List<CajaMovimientoConceptoRow> _cajaMovimientoConceptos;
        private CollectionView _cajaMovimientoConceptosView;

        private ICommand _acceptChangesCommand;

        #endregion

        #region Constructor

        public CajaMovimientoViewModel(bool ingreso) {
            _ingreso = ingreso;
            _isLocal = true;
            _isSegundaMoneda = false;
            // The cache is initialised before the concept lists are read. The chosen list must
            // hold at least one entry, because index 0 on an empty list throws.
            SistemaCache.Init(null);
            _cajaMovimientoConceptos = ingreso ? SistemaCache.MovimientoCajaConceptosIngresos : SistemaCache.MovimientoCajaConceptosRetiros;
            _selectedItem = _cajaMovimientoConceptos[0];
        }

        #endregion

        #region Properties

        public bool? IsDialogClose {
            get { return _blnIsDialogClose; }
            set {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public decimal Importe {
            get { return _importe; }
            set {
                _importe = value;
                OnPropertyChanged("Importe");
            }
        }

        /// <summary>
        /// IsLocal and IsSegundaMoneda are kept as opposites. Setting either one sets the other to
        /// its negation and raises change notification for both.
        /// </summary>
        public bool IsLocal {
            get { return _isLocal; }
            set {
                _isLocal = value;
                _isSegundaMoneda = !_isLocal;
                OnPropertyChanged("IsLocal");
                OnPropertyChanged("IsSegundaMoneda");
            }
        }

        public bool IsSegundaMoneda {
            get { return _isSegundaMoneda; }
            set {
                _isSegundaMoneda = value;
                _isLocal = !_isSegundaMoneda;
                OnPropertyChanged("IsLocal");
                OnPropertyChanged("IsSegundaMoneda");
            }
        }
        public string MonedaLocal {
            // Currency symbol of the region built from the current UI culture's LCID.
            get { return new RegionInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID).CurrencySymbol; }
        }
        public string SegundaMoneda {
            get {
                if (string.IsNullOrEmpty(Parameters.Default.SegundaMoneda))
                    return string.Empty;
                // Returns the text that starts two characters after the first hyphen, so "AB - CD"
                // yields "CD". With no hyphen, IndexOf gives -1 and the result starts at index 1.
                return Parameters.Default.SegundaMoneda.Substring(Parameters.Default.SegundaMoneda.IndexOf("-") + 2);
            }
        }
        public Visibility SegundaMonedaVisibility {
            get {
                // The second-currency choice is hidden when no second currency is set or the
                // conversion factor is zero.
                if (string.IsNullOrEmpty(Parameters.Default.SegundaMoneda) || Parameters.Default.FactorConversion == 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public CajaMovimientoConceptoRow SelectedItem {
            get { return _selectedItem; }
            set {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        #endregion Properties

        #region Views

        public CollectionView CajaMovimientoConceptosView {
            get {
                if (_cajaMovimientoConceptosView == null) {
                    _cajaMovimientoConceptosView = (CollectionView)CollectionViewSource.GetDefaultView(_cajaMovimientoConceptos);
                }
                return _cajaMovimientoConceptosView;
            }
        }

        #endregion Views

        #region Commands

        public ICommand AcceptChangesCommand {
            get {
                if (_acceptChangesCommand == null)
                    _acceptChangesCommand = new DelegateCommand(AcceptChangesCommandExecute);
                return _acceptChangesCommand;
            }
        }

        private void AcceptChangesCommandExecute() {
            // A zero amount or a missing concept ends the command with no message, and the dialog
            // stays open.
            if (_importe == 0 || SelectedItem == null) return;
            if (!_ingreso) {
                var key = new CajaRowKey();
                key.CajaID = CajaManager.Current.CajaID;
                // For a withdrawal, a positive RecuentoCaja result for the amount counts as taking
                // out more than the till holds. Answering No cancels.
                var caja = Service.Venta.RecuentoCaja(key, _importe);
                if (caja > 0) {
                    var res = MessageBoxPridaBex.Show("El importe que se pretende sacar es superior al Total de Caja, ¿está seguro de querer continuar?", "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (res == MessageBoxResult.No)
                        return;
                }

            }
            // Withdrawals are stored as negative amounts, so 50 becomes -50. The conversion factor
            // is stored only when the second currency is selected, otherwise it is null.
            var cajaMov = new CajaMovimientoRow {
                CajaID = CajaManager.Current.CajaID,
                CajaMovimientoConceptoID = SelectedItem.CajaMovimientoConceptoID,
                Importe = _ingreso ? _importe : -_importe,
                Concepto = SelectedItem.Nombre,
                EmpleadoID = Security.Current.EmpleadoID,
                Fecha = DateTime.Now,
                FactorConversion = !_isLocal ? decimal.Parse(Parameters.Default.FactorConversion.ToString()) : (decimal?)null
            };
            CajaMovimientoRowKey key1;
            // AddCajaMovimiento hands back the new key. Its movement ID goes to AbrirCajon as a
            // cash-movement drawer opening before the dialog is flagged to close.
            Service.Venta.AddCajaMovimiento(cajaMov, out key1);
            Print.AbrirCajon(key1.CajaMovimientoID, TipoAperturaCajon.MovimientoDeCaja, null);
            IsDialogClose = true;
        }

        #endregion Commands
    }
}
