/*
 * Records products consumed by employees: a product is added either by entering a numeric code and
 * pressing Enter or by clicking an entry in the product selector, and each addition is saved
 * through the sales service and placed at the top of the current employee's list for today.
 * Preview key and text handlers redirect typing from outside the page's text boxes, sending digits
 * to the code box and other text to the name box. When a user is signed in whose profile is
 * neither Gerente nor Encargado and EmpleadoConsumo is off, the employee list holds only that
 * user; otherwise it shows the cached active employees. A separate history search runs on its own
 * search parameters. The detail page is created lazily, and OnInit reads Content before using it.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Source;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// EditBase Controller para Consumo Producto
    /// </summary>
    internal class ConsumoProductoController : EditBaseController
    {
        #region Atributos

        /// <summary>
        /// Today's lines for the selected employee: reloaded whenever the employee selection
        /// changes, with each new consumption inserted at index 0 so the newest is first.
        /// </summary>
        readonly private ObservableCollection<ConsumoProductoHistory> _lineas;

        private ConsumoProducto _detailContent;

        /// <summary>
        /// Product picker bound to grdItemSelector; created in OnInit and refreshed again in the
        /// background on every activation.
        /// </summary>
        private ItemSelectorController _itemController;

        /// <summary>
        /// Created by the SearchParams getter; OnActivate and OnExecSearch read this field directly
        /// rather than the property.
        /// </summary>
        private ConsumoProductoSearchParams _params;
        #endregion

        #region Ctors

        /// <summary>
        /// inicializa una nueva instancia de la clase
        /// </summary>
        public ConsumoProductoController()
        {
            _lineas = new ObservableCollection<ConsumoProductoHistory>();
        }
        #endregion

        #region Propiedades

        /// <summary>
        /// Searchparams
        /// </summary>
        public override SearchParams SearchParams
        {
            // Dates are whole days: for any day D the range runs from midnight of D minus 7 to
            // midnight of D plus 1, so it covers the previous seven days and all of today.
            get { return _params ?? (_params = new ConsumoProductoSearchParams { FechaInicial = DateTime.Now.Date.AddDays(-7), FechaFinal = DateTime.Now.Date.AddDays(1) }); }
        }

        /// <summary>
        /// If allow new
        /// </summary>
        public override bool AllowNew
        {
            get { return false; }
        }

        /// <summary>
        /// If allow delete
        /// </summary>
        public override bool AllowDelete
        {
            get { return false; }
        }

        /// <summary>
        /// Preview input
        /// </summary>
        public override bool NeedPreviewInput
        {
            get { return true; }
        }

        /// <summary>
        /// Detail page
        /// </summary>
        protected override Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new ConsumoProducto(this);
                    // These subscriptions run once, because the page is built only once per
                    // controller.
                    _detailContent.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.lstProducto.MouseUp += LstProductoMouseUp;
                    _detailContent.lstEmpleados.SelectionChanged += LstEmpleadosSelectionChanged;
                }

                return _detailContent;
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Search.
        /// </summary>
        /// <param name="e">key event args</param>
        public override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Keys typed inside any text box other than txtCodigo are left to that box; keys from
            // txtCodigo or from non-text elements are handled below.
            if (e.OriginalSource != _detailContent.txtCodigo && (e.OriginalSource == _detailContent.txtNombre || e.OriginalSource is TextBoxDecimal || e.OriginalSource is TextBoxOnlyNumeric || e.OriginalSource is TextBox))
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    this.SearchItem();
                    e.Handled = true;
                    break;
                case Key.Back:
                case Key.Delete:
                    // Backspace and Delete are re-raised on txtCodigo when it has text, otherwise
                    // on txtNombre, so deleting acts on whichever search box is in use.
                    var dest = string.IsNullOrEmpty(_detailContent.txtCodigo.Text) ? (UIElement)_detailContent.txtNombre : _detailContent.txtCodigo;
                    var newe = new KeyEventArgs(Keyboard.PrimaryDevice,
                                 Keyboard.PrimaryDevice.ActiveSource, 0, e.Key);
                    newe.RoutedEvent = Keyboard.KeyDownEvent;
                    newe.Source = dest;
                    dest.RaiseEvent(newe);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Preview Text input -> Codigo
        /// </summary>
        /// <param name="e">key event args</param>
        public override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Text typed into any text box goes there unchanged; only text arriving elsewhere is
            // redirected.
            if (e.OriginalSource == _detailContent.txtCodigo || e.OriginalSource == _detailContent.txtNombre || e.OriginalSource == _detailContent.txtCantidad || e.OriginalSource is TextBoxDecimal || e.OriginalSource is TextBoxOnlyNumeric || e.OriginalSource is TextBox)
            {
                return;
            }

            // Text made only of digits, such as "7", goes to txtCodigo; anything else, such as
            // "a", goes to txtNombre. An empty string also counts as all digits.
            UIElement dest = Array.TrueForAll(e.Text.ToCharArray(), char.IsNumber) ? _detailContent.txtCodigo : _detailContent.txtNombre;
            if (dest == null)
            {
                return;
            }

            // A new composition targeted at the chosen box makes it receive TextInput as if the
            // text had been typed there; the original event is not marked handled.
            var myTextComposition = new TextComposition(
             InputManager.Current, dest, e.Text);
            var newe = new TextCompositionEventArgs(Keyboard.PrimaryDevice, myTextComposition);
            newe.RoutedEvent = UIElement.TextInputEvent;
            dest.RaiseEvent(newe);
        }

        /// <summary>
        /// Search item
        /// </summary>
        public void SearchItem()
        {
            // With an empty code nothing happens and no message is shown.
            if (string.IsNullOrEmpty(_detailContent.txtCodigo.Text))
            {
                return;
            }

            long s;
            // A code that is not a number or does not fit in a long shows the numeric-values
            // message instead.
            if (long.TryParse(_detailContent.txtCodigo.Text, out s))
            {
                try
                {
                    ProductoRowKey rk = new ProductoRowKey { ProductoID = s };

                    // A deleted product is refused; any exception from the lookup or from
                    // AddLinea, including one caused by having no employee selected, ends in the
                    // same message.
                    if (Service.Catalogo.GetProducto(rk).Eliminado)
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        this.AddLinea(s, Convert.ToInt32(_detailContent.txtCantidad.Value));
                    }

                    _detailContent.txtCodigo.Focus();
                }
                catch
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

            // The code box is cleared after every attempt, successful or not, so the next code
            // starts empty.
            _detailContent.txtCodigo.Text = string.Empty;
        }

        /// <summary>
        /// lstEmpleados evento selection changed
        /// </summary>
        /// <param name="sender">Selection changed</param>
        private void LstEmpleadosSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so deselecting the employee leaves the list empty.
            _lineas.Clear();

            if (_detailContent.lstEmpleados.SelectedItem != null)
            {
                var key = new EmpleadoRowKey { EmpleadoID = ((EmpleadoRow)_detailContent.lstEmpleados.SelectedItem).EmpleadoID };
                var now = DateTime.Now;
                var dater = new DateTime(now.Year, now.Month, now.Day);
                // Covers today only: from midnight to one millisecond before the next midnight.
                var fecha1 = dater.AddDays(1).AddMilliseconds(-1);
                foreach (var linea in Service.VentaHistory.GetConsumoProductoHistory(dater, fecha1, key))
                {
                    _lineas.Add(linea);
                }
            }
        }

        /// <summary>
        /// iniciaiza el controlador
        /// </summary>
        /// <param name="data">diccionario de entrada</param>
        protected override void OnInit(Dictionary<string, object> data)
        {
            // Reading Content comes first; the lines below use _detailContent without a null
            // check.
            var content = this.Content;

            _itemController = new ItemSelectorController { UseBonus = false, UseProfessional = null };
            _detailContent.grdItemSelector.DataContext = _itemController;
            // The second flag is true only when the configured department equals 1.
            _itemController.Refresh(true, Parameters.Default.Departamento.Equals(1));
            base.OnInit(data);

            if (Security.Current != null && Security.Current.PerfilSeguridadID != (int)SecurityProfile.Gerente && Security.Current.PerfilSeguridadID != (int)SecurityProfile.Encargado && !Parameters.Default.EmpleadoConsumo)
            {
                var lstemp = new ObservableCollection<EmpleadoRow>();
                var key = new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID };
                var emp = Service.Centro.GetEmpleado(key);
                lstemp.Add(emp);
                _detailContent.grdEmpleados.DataContext = lstemp;
            }
            else
            {
                _detailContent.grdEmpleados.DataContext = new CollectionView(EmpleadoCache.EmpleadosActivos);
            }

            // A one-employee list selects its only entry; otherwise the signed-in employee is
            // selected if found. Changing the selection raises SelectionChanged, which loads
            // today's lines.
            if (_detailContent.grdEmpleados.DataContext is ObservableCollection<EmpleadoRow>)
            {
                _detailContent.lstEmpleados.SelectedIndex = 0;
            }
            else if (CheckEmpleados().HasValue)
            {
                _detailContent.lstEmpleados.SelectedIndex = CheckEmpleados().Value;
            }

            _detailContent.lsvLineasTicket.ItemsSource = _lineas;
            _detailContent.txtCodigo.Focus();
        }

        /// <summary>
        /// Activación de la página.
        /// </summary>
        /// <param name="data">diccionario de entrada</param>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };

            // The picker refresh runs off the UI thread, so activation does not wait for it.
            worker.DoWork += (a, b) => { _itemController.Refresh(true, Parameters.Default.Departamento.Equals(1)); };
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }

            if (Security.Current != null && Security.Current.PerfilSeguridadID != (int)SecurityProfile.Gerente && Security.Current.PerfilSeguridadID != (int)SecurityProfile.Encargado && !Parameters.Default.EmpleadoConsumo)
            {
                var lstemp = new ObservableCollection<EmpleadoRow>();
                var key = new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID };
                var emp = Service.Centro.GetEmpleado(key);
                lstemp.Add(emp);
                _detailContent.grdEmpleados.DataContext = lstemp;
                // For a restricted user the search can only filter on that user; others search
                // over EmpleadosActivoswAll, while the detail list shows EmpleadosActivos.
                _params.Empleados = new CollectionView(lstemp);
            }
            else
            {
                _detailContent.grdEmpleados.DataContext = new CollectionView(EmpleadoCache.EmpleadosActivos);
                _params.Empleados = new CollectionView(EmpleadoCache.EmpleadosActivoswAll);
                _params.Empleados.CurrentChanged += _params.EmpleadosCurrentChanged;
                // Removing before adding keeps a single handler however many times the page is
                // activated.
                this.SearchParams.SearchPropertyChanged -= this.SearchParamsPropertyChanged;
                this.SearchParams.SearchPropertyChanged += this.SearchParamsPropertyChanged;
            }

            if (_detailContent.grdEmpleados.DataContext is ObservableCollection<EmpleadoRow>)
            {
                _detailContent.lstEmpleados.SelectedIndex = 0;
            }
            else if (CheckEmpleados().HasValue)
            {
                _detailContent.lstEmpleados.SelectedIndex = CheckEmpleados().Value;
            }

            _detailContent.txtCodigo.Focus();
        }

        /// <summary>
        /// Check de los empleados
        /// </summary>
        public int? CheckEmpleados()
        {
            // Returns the signed-in employee's position in EmpleadosActivos, for example 2 for the
            // third row, or null when no user is signed in or the user is not in that list. The
            // position matches lstEmpleados because that list's view is built on the same
            // collection.
            if (Security.Current != null)
            {
                int i = 0;
                foreach (var row in EmpleadoCache.EmpleadosActivos)
                {
                    var id = row.EmpleadoID;
                    if (id.Equals(Security.Current.EmpleadoID))
                    {
                        return i;
                    }

                    i++;
                }
            }

            return null;
        }

        /// <summary>
        /// Añade una linea
        /// </summary>
        /// <param name="productID">producto id</param>
        /// <param name="cant">cantidad</param>
        public void AddLinea(long productID, int cant)
        {
            var productKey = new ProductoRowKey { ProductoID = productID };
            var producto = Service.Catalogo.GetProducto(productKey);
            // An employee must be selected; the name stored on the line is that employee's Nombre.
            var linea = new ConsumoProductoHistory { FechaHora = DateTime.Now, EmpleadoID = ((EmpleadoRow)_detailContent.lstEmpleados.SelectedItem).EmpleadoID, ApodoEmpleado = ((EmpleadoRow)_detailContent.lstEmpleados.SelectedItem).Nombre, ProductoID = productID, ProductoNombre = producto.Nombre, Cantidad = cant };
            ConsumoProductoRowKey rkcon;
            // The saved record is read back through the key returned here so the new line carries
            // its database ConsumoProductoID.
            Service.Venta.AddConsumoProducto(linea, out rkcon);
            var crow = Service.Venta.GetConsumoProducto(rkcon);
            linea.ConsumoProductoID = crow.ConsumoProductoID;
            _lineas.Insert(0, linea);
            // The low-stock list is rebuilt and the history search run again, so both reflect the
            // new consumption.
            NotificationHoyCache.BuildBajoStockList();
            this.Search();

            if (_detailContent.lsvLineasTicket.Items.Count > 0)
            {
                _detailContent.lsvLineasTicket.ScrollIntoView(_detailContent.lsvLineasTicket.Items[0]);
            }

            // The quantity goes back to 1 after each addition.
            _detailContent.txtCantidad.Value = 1;
        }

        /// <summary>
        /// Ejecuta el search.
        /// </summary>
        protected override IList OnExecSearch()
        {
            // The history query uses the employee, date range, department, category and class
            // currently held in the search parameters.
            var emp = new EmpleadoRowKey { EmpleadoID = _params.EmpleadoID };
            return Service.VentaHistory.GetConsumoProductoHistory(_params.FechaInicial, _params.FechaFinal, emp, _params.Departamento, _params.Categoria, _params.Clase);
        }

        /// <summary>
        /// lstProducto evento Mouse Up
        /// </summary>
        /// <param name="sender">MouseButtonEventArgs</param>
        private void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a click whose original source is a Rectangle adds a product; clicks on other
            // parts of an entry are ignored.
            if (e.OriginalSource.GetType() != typeof(System.Windows.Shapes.Rectangle))
            {
                return;
            }

            if (_detailContent.lstProducto.SelectedItem == null)
            {
                return;
            }

            var item = _detailContent.lstProducto.SelectedItem as ItemSearchResult;
            if (item != null)
            {
                this.AddLinea(item.ItemID, Convert.ToInt32(_detailContent.txtCantidad.Value));
            }
        }
        #endregion
    }
}
