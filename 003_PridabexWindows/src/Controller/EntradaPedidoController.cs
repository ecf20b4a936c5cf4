/*
 * Runs a goods-receipt screen for supplier orders. It builds the EntradaPedido view on first
 * access and holds one PedidoEntradaItem as the current receipt. Lines are added by typing a
 * product code or supplier reference, or by clicking a product in an item selector filtered by the
 * receipt's supplier. The base controller drives the overrides: the search parameters and
 * OnExecSearch list receipts, OnSearchCurrentChanged swaps the current receipt and enables editing
 * only when its Estado is 1, and the async refresh reloads the selector when the supplier changes.
 * OnInit and OnActivate start a new receipt when their data carries "proveedorID". Both they and
 * the handlers use _detailContent and _itemController, so DetailContent must have been read and
 * OnInit run before them.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Pridabex.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Edit controller for supplier order receipts, with new and delete turned off, so a new
    /// receipt can only start from "proveedorID" data passed to OnInit or OnActivate.
    /// </summary>
    internal class EntradaPedidoController: EditBaseController
    {
        #region Fields

        /// <summary>
        /// Holds the supplier whose products are loaded in the item selector. The one instance is
        /// reused, and only its ProveedorID changes, set by RefreshProductos and
        /// OnSearchCurrentChangedAsync and reset here when no receipt is current.
        /// </summary>
        private readonly ProveedorRowKey _provKeyOld;

        /// <summary>
        /// Receipt being viewed or edited; null when no search row is selected, and every handler
        /// checks or relies on it.
        /// </summary>
        private PedidoEntradaItem _current;
        private EntradaPedido _detailContent;
        private EntradaPedidoSearchParams _params;
        /// <summary>
        /// Created in OnInit; null until then, so RefreshCurrentAsync and RefreshProductos need
        /// OnInit to have run.
        /// </summary>
        private ItemSelectorController _itemController;

        #endregion Fields

        #region Constructors

        public EntradaPedidoController()
        {
            _provKeyOld = new ProveedorRowKey();
        }

        #endregion Constructors

        #region Properties

        public override bool AllowNew
        {
            get { return false; }
        }

        public override bool AllowDelete
        {
            get { return false; }
        }

        /// <summary>
        /// Asks for an async refresh only when the current receipt's supplier differs from the one
        /// already loaded, so moving between receipts of one supplier keeps the product list. With
        /// no receipt, the getter itself clears the selector lists and resets the stored supplier
        /// to Guid.Empty, so the next receipt of any real supplier triggers a reload.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get
            {
                if (_current == null)
                {
                    _itemController.ClearLists();
                    _provKeyOld.ProveedorID = Guid.Empty;
                    return false;
                }
                return _provKeyOld.ProveedorID != _current.Proveedor.ProveedorID;
            }
        }

        protected override Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new EntradaPedido(this);
                    // Runs only inside this first-access branch, so the AceptCompra binding and
                    // the event handlers below are attached once.
                    InitCommandBinding();

                    _detailContent.lstProducto.MouseUp += LstProductoMouseUp;

                    _detailContent.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.txtCodigo.PreviewKeyDown += TxtCodigoPreviewKeyDown;
                    // Click is a routed event, so clicks on buttons inside the rows of the lines
                    // list bubble up to OnClickEvent, which removes the row's line.
                    _detailContent.lsvLineasEntrada.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                }
                return _detailContent;
            }
        }

        public override SearchParams SearchParams
        {
            get
            {
                // Built lazily once, then kept between searches. On a given day D the range runs
                // from D-30 at midnight to D+1 at midnight, so the whole of today is included.
                return (_params ?? (_params = new EntradaPedidoSearchParams()
                {
                    ProveedorID = Guid.Empty,
                    FechaInicial = DateTime.Now.Date.AddDays(-30),
                    FechaFinal = DateTime.Now.Date.AddDays(1)
                }));
            }
        }

        public override bool NeedPreviewInput
        {
            get { return true; }
        }

        #endregion Properties

        #region Methods

        #region Overrides

        public override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Se ignoran los eventos de los txtBox que comienzan con Prev, porque así se evita, por ejemplo
            // cuando en el txtNumFactura se pulsa un número los efectos de NavigateForward y ViewSearch (teclas Key.Return). 

            if (e.OriginalSource is TextBox) return;

            switch (e.Key)
            {
                // Return typed outside a text box adds the code already in txtCodigo; with no
                // current receipt nothing happens.
                case Key.Return:
                    {
                        // Mostrar el producto en la lsv si el codigo es correcto
                        if (_current != null)
                            SearchItem();
                    }
                    break;

                case Key.Delete:
                case Key.Back:
                    {
                        // Lanzar el evento Key.Down en el txtBox para que borre el carácter
                        var sender = _detailContent.txtCodigo;
                        // Raises a new KeyDown with the same key on txtCodigo, so Delete or
                        // Backspace pressed elsewhere on the screen edits the code box.
                        KeyEventArgs eventArg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, e.Key);
                        eventArg.RoutedEvent = UIElement.KeyDownEvent;
                        eventArg.Source = sender;
                        sender.RaiseEvent(eventArg);

                        // Marks the original key as handled so the element that had focus does not
                        // also act on it.
                        e.Handled = true;
                    }
                    break;
            }
        }

        public override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.OriginalSource is TextBox)
                return;

            // Only all-numeric input is passed on; for example "7" reaches txtCodigo while "a" is
            // swallowed. Char.IsNumber also accepts non-ASCII numeric characters.
            if (!Array.TrueForAll<char>(e.Text.ToCharArray(), c => Char.IsNumber(c)))
            {
                e.Handled = true;
                return;
            }

            // Lanzar el evento TextInput en el txtBox para que escriba dentro del txtBox
            var sender = _detailContent.txtCodigo;
            // Sends the same text as a TextInput event to txtCodigo, so digits typed anywhere on
            // the screen build up the code.
            TextComposition composition = new TextComposition(InputManager.Current, sender, e.Text);
            TextCompositionEventArgs eventArg = new TextCompositionEventArgs(Keyboard.PrimaryDevice, composition);
            eventArg.RoutedEvent = UIElement.TextInputEvent;
            sender.RaiseEvent(eventArg);
        }

        /// <summary>
        /// Handles Return typed inside txtCodigo itself, because OnPreviewKeyDown ignores events
        /// whose source is a TextBox.
        /// </summary>
        private void TxtCodigoPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key != Key.Return) && (e.Key != Key.Return))
                return;

            // Mostrar el producto en la lsv si el codigo es correcto
            if (_current != null)
                SearchItem();
        }

        /// <summary>
        /// Resolves the text in txtCodigo to a product and adds it as a line with the quantity in
        /// txtCantidad. First it tries the text as a product ID. If that lookup fails before a
        /// product is found, the catch block treats the text as the current supplier's reference
        /// for one of its products. An empty code does nothing.
        /// </summary>
        public void SearchItem()
        {
            if (string.IsNullOrEmpty(_detailContent.txtCodigo.Text))
            {
                return;
            }

            long itemID = 0;
            // A failed parse leaves itemID at 0, so text such as "AB12" is looked up as product 0.
            long.TryParse(_detailContent.txtCodigo.Text, out itemID);
            var productoEncontrado = false;
            try
            {
                var productoKey = new ProductoRowKey { ProductoID = itemID };

                var info = Service.Catalogo.GetProducto(productoKey);
                // Set before the Eliminado check, so the catch block can tell a failure after the
                // product was found from a failed lookup.
                productoEncontrado = info != null;
                // A product marked Eliminado is refused and the code cleared; no line is added.
                if (info.Eliminado)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    _detailContent.txtCodigo.Text = string.Empty;
                    return;
                }

                var resultProvopcon = false;
                // True when the current receipt's supplier is among the product's suppliers;
                // otherwise the user must confirm adding a product from another supplier.
                var xvl = Service.Catalogo.GetProveedoresByProducto(productoKey).Any(prov => prov.ProveedorID == _current.Proveedor.ProveedorID);
                if (!xvl)
                {
                    if (MessageBoxPridaBex.Show(
                                    TextResources.QuestionAddProductPedido1 + Environment.NewLine +
                                    TextResources.QuestionAddProductPedido2, "Pridabex",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {
                        resultProvopcon = true;
                    }
                }
                else
                {
                    resultProvopcon = true;
                }

                if (resultProvopcon)
                {
                    // After adding: scroll to the last line, reset the quantity to 1, clear the
                    // code, and return the controller to the View state.
                    _current.AddLinea(itemID, Convert.ToInt32(_detailContent.txtCantidad.Value));

                    if (_detailContent.lsvLineasEntrada.Items.Count > 0)
                        _detailContent.lsvLineasEntrada.ScrollIntoView(
                            _detailContent.lsvLineasEntrada.Items[_detailContent.lsvLineasEntrada.Items.Count - 1]);
                    _detailContent.txtCantidad.Value = 1;
                    _detailContent.txtCodigo.Clear();
                    ChangeState(EditBaseControllerState.View);
                }
            }
            catch (Exception ex)
            {
                // A failure after the product was found is shown as it is, not as a supplier
                // reference lookup.
                if (productoEncontrado)
                {
                    MessageBoxPridaBex.Show(ex.Message, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _detailContent.txtCodigo.Text = string.Empty;
                    return;
                }
                // Fallback: matches the typed text against Referencia in the current supplier's
                // product list; for example a code equal to one product's Referencia adds that
                // product's ProductoID.
                var x = new ProveedorRowKey { ProveedorID = _current.Proveedor.ProveedorID };
                var proveedorInfo = Service.Catalogo.GetProveedorProductoByProductoID(x, null);
                if (!proveedorInfo.Any(prov => prov.Referencia == _detailContent.txtCodigo.Text))
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // Only the first product whose reference matches is used.
                    foreach (var proveedorProducto in proveedorInfo.Where(proveedorProducto => proveedorProducto.Referencia == _detailContent.txtCodigo.Text))
                    {
                        itemID = proveedorProducto.ProductoID;
                        break;
                    }

                    _current.AddLinea(itemID, Convert.ToInt32(_detailContent.txtCantidad.Value));

                    if (_detailContent.lsvLineasEntrada.Items.Count > 0)
                        _detailContent.lsvLineasEntrada.ScrollIntoView(
                            _detailContent.lsvLineasEntrada.Items[_detailContent.lsvLineasEntrada.Items.Count - 1]);
                    _detailContent.txtCantidad.Value = 1;
                    _detailContent.txtCodigo.Clear();
                    ChangeState(EditBaseControllerState.View);
                }
            }
            // Also clears the code on paths that don't return early, such as the user answering No
            // to the supplier question.
            _detailContent.txtCodigo.Text = string.Empty;
        }

        /// <summary>
        /// Passes every filter in _params to the purchase search; _params is built by the
        /// SearchParams getter, which must have been read first.
        /// </summary>
        protected override IList OnExecSearch()
        {
            var entidadKey = new ProveedorRowKey { ProveedorID = _params.ProveedorID };
            var estadoKey = new PedidoProveedorEntradaEstadoRowKey { PedidoProveedorEntradaEstadoID = _params.EstadoID };
            return Service.Compra.SearchPedidoProveedorEntrada(entidadKey, _params.FechaInicial, _params.FechaFinal, estadoKey, _params.NumFactura, _params.Departamento, _params.Categoria, _params.Clase);
        }

        /// <summary>
        /// Keeps the selection on the current receipt after a search by finding the result row with
        /// the same PedidoEntradaID; null when there is no current receipt or no match.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (_current != null)
                return
                    (view as List<PedidoProveedorEntradaSearchResult>).FirstOrDefault(
                        item => item.PedidoEntradaID == _current.PedidoEntradaID);
            return null;
        }

        /// <summary>
        /// Names the table, key column and key value that base-class field updates write to for the
        /// current receipt.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "pedidoProveedorEntrada";
            tableKeyName = "pedidoEntradaID";
            tableKeyValue = _current.PedidoEntradaID;
        }

        /// <summary>
        /// The delivery date picker is saved from _current.Fecha under the path of its SelectedDate
        /// binding; every other registered control uses the base update.
        /// </summary>
        protected override bool DoUpdate(Control control)
        {
            if (control == _detailContent.dtpFechaEntrega)
            {
                var path = string.Empty;
                path = BindingOperations.GetBinding(control, Telerik.Windows.Controls.RadDatePicker.SelectedDateProperty).Path.Path;
                return DoInternalUpdate(path, _current.Fecha);
            }
            return base.DoUpdate(control);
        }

        /// <summary>
        /// The item controller is created before any RefreshProductos call needs it. Data with a
        /// "proveedorID" entry starts a new receipt for that supplier, with optional starting
        /// lines.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);

            _itemController = new ItemSelectorController(true);
            _detailContent.grdItemSelector.DataContext = _itemController;
            _detailContent.grdItemSelector.IsEnabled = true;
            _detailContent.dtpFechaEntrega.IsEnabled = true;
            _detailContent.txtNumFactura.IsEnabled = true;
            _detailContent.grdPedidoEntrada.IsEnabled = true;
            _detailContent.grpSearch.IsEnabled = true;
            if ((data != null) && (data.ContainsKey("proveedorID")))
            {
                InitInsert();
                InitEntradaPedido(data);
                _detailContent.grdPedidoEntrada.DataContext = _current;
                _detailContent.grdPedidoEntrada.IsEnabled = true;
                RefreshProductos();
            }
        }

        /// <summary>
        /// Without "proveedorID" the existing receipt is shown, and editing is enabled only when it
        /// has Estado 1. With it, a new receipt replaces the current one and all controls are
        /// enabled.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);

            _detailContent.dtpFechaEntrega.IsEnabled = true;
            _detailContent.txtNumFactura.IsEnabled = true;
            _detailContent.grdPedidoEntrada.IsEnabled = true;
            _detailContent.grpSearch.IsEnabled = true;
            if ((data == null) || (!data.ContainsKey("proveedorID")))
            {
                var enEditar = ((_current != null) && (_current.Estado == 1));
                _detailContent.grdItemSelector.IsEnabled = enEditar;
                _detailContent.dtpFechaEntrega.IsEnabled = enEditar;
                _detailContent.txtNumFactura.IsEnabled = enEditar;
                _detailContent.grdPedidoEntrada.IsEnabled = enEditar;
                _detailContent.grpSearch.IsEnabled = enEditar;
                _detailContent.grdPedidoEntrada.DataContext = _current;
                RefreshProductos();
                return;
            }
            InitInsert();
            InitEntradaPedido(data);
            _detailContent.grdItemSelector.IsEnabled = true;
            _detailContent.dtpFechaEntrega.IsEnabled = true;
            _detailContent.txtNumFactura.IsEnabled = true;
            _detailContent.grdPedidoEntrada.IsEnabled = true;
            _detailContent.grpSearch.IsEnabled = true;
            _detailContent.grdPedidoEntrada.DataContext = _current;
            RefreshProductos();
        }

        /// <summary>
        /// "proveedorID" must hold a Guid. Starting lines in "lineas" are accepted as an
        /// ObservableCollection of PedidoItemLine or as a List of PedidoProveedorEntradaLineaRow;
        /// any other type adds no lines.
        /// </summary>
        private void InitEntradaPedido(Dictionary<string, object> data)
        {
            var keyProveedor = new ProveedorRowKey { ProveedorID = (Guid)data["proveedorID"] };
            _current = new PedidoEntradaItem(keyProveedor);
            if (data.ContainsKey("lineas"))
            {
                var list = data["lineas"] as ObservableCollection<PedidoItemLine>;
                if (list != null)
                {
                    foreach (var item in list)
                        _current.AddLinea(item.ProductoID, item.Cantidad);
                }
                else
                {
                    var lstPedidoLines = data["lineas"] as List<PedidoProveedorEntradaLineaRow>;
                    if (lstPedidoLines != null)
                    {
                        foreach (var item in lstPedidoLines)
                            _current.AddLinea(item.ProductoID, Convert.ToInt32(item.Cantidad));
                    }
                }
            }
        }

        /// <summary>
        /// Clears everything and disables the editors when no row is selected. Selecting a row
        /// whose ID differs from the current receipt loads that receipt by key and rebinds the
        /// view.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            var currentSearch = current as PedidoProveedorEntradaSearchResult;

            if (currentSearch == null)
            {
                _current = null;
                _detailContent.grdItemSelector.IsEnabled = false;
                _detailContent.grdPedidoEntrada.IsEnabled = false;
                _detailContent.grpSearch.IsEnabled = false;
                _detailContent.dtpFechaEntrega.IsEnabled = false;
                _detailContent.txtNumFactura.IsEnabled = false;
                _detailContent.grdPedidoEntrada.DataContext = _current;
                return;
            }

            if (_current == null)
            {
                var key = new PedidoProveedorEntradaRowKey { PedidoEntradaID = currentSearch.PedidoEntradaID };
                _current = new PedidoEntradaItem(key);
                _detailContent.grdPedidoEntrada.DataContext = _current;
                return;
            }
            else if (_current.PedidoEntradaID != currentSearch.PedidoEntradaID)
            {
                var key = new PedidoProveedorEntradaRowKey { PedidoEntradaID = currentSearch.PedidoEntradaID };
                _current = new PedidoEntradaItem(key);
                _detailContent.grdPedidoEntrada.DataContext = _current;
            }

            // Estado 1 is the only state in which this screen allows edits, line removal and
            // acceptance.
            if (_current.Estado != 1)
            {
                _detailContent.grdItemSelector.IsEnabled = false;
                _detailContent.grdPedidoEntrada.IsEnabled = false;
                _detailContent.grpSearch.IsEnabled = false;
                _detailContent.dtpFechaEntrega.IsEnabled = false;
                _detailContent.txtNumFactura.IsEnabled = false;
            }
            else
            {
                _detailContent.grdItemSelector.IsEnabled = true;
                _detailContent.grdPedidoEntrada.IsEnabled = true;
                _detailContent.grpSearch.IsEnabled = true;
                _detailContent.dtpFechaEntrega.IsEnabled = true;
                _detailContent.txtNumFactura.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs when RefreshCurrentAsync reports a supplier change; it records the new supplier and
        /// reloads the selector for it. dataResult is always null.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
            _provKeyOld.ProveedorID = _current.Proveedor.ProveedorID;
            _itemController.Refresh(_provKeyOld);
        }

        /// <summary>
        /// Registers invoice number and delivery date as the editable data controls whose changes
        /// go through DoUpdate.
        /// </summary>
        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.txtNumFactura);
            RegisterDataControl(_detailContent.dtpFechaEntrega);
        }

        #endregion Overrides

        /// <summary>
        /// A line is added only when the click lands on a Rectangle inside the product list, and
        /// then only if a product is selected. The quantity resets to 1, and txtCodigo is left as
        /// it is.
        /// </summary>
        private void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
        {
            // se controla si se hizo click en rectangle (prov o subprov), solo en ese caso se permite añadir a la lista
            if (e.OriginalSource.GetType() == typeof(Rectangle))
            {
                var itemselected = _detailContent.lstProducto.SelectedItem as ItemSearchResult;

                if (itemselected == null) return;

                _current.AddLinea(itemselected.ItemID, Convert.ToInt32(_detailContent.txtCantidad.Value));

                if (_detailContent.lsvLineasEntrada.Items.Count > 0)
                    _detailContent.lsvLineasEntrada.ScrollIntoView(
                        _detailContent.lsvLineasEntrada.Items[_detailContent.lsvLineasEntrada.Items.Count - 1]);

                _detailContent.txtCantidad.Value = 1;
                ChangeState(EditBaseControllerState.View);
            }
        }

        /// <summary>
        /// Loads the selector for the current receipt's supplier and records that supplier in
        /// _provKeyOld, so RefreshCurrentAsync sees no change. With no receipt, the selector is
        /// refreshed with a null supplier.
        /// </summary>
        public void RefreshProductos()
        {
            if (_current != null)
            {
                _provKeyOld.ProveedorID = _current.Proveedor.ProveedorID;
                _itemController.Refresh(true, true, _provKeyOld);
            }
            else
                _itemController.Refresh((ProveedorRowKey)null);
        }

        /// <summary>
        /// Removes a line only on a receipt with Estado 1, after confirmation. The clicked button's
        /// Tag must hold an int, which is passed with the receipt ID to RemoveLinea.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            if (_current == null)
                return;

            if (_current.Estado == 1)
            {
                var button = e.OriginalSource as Button;
                if (button != null)
                {
                    if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteProductoInEntrega, "Pridabex",
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        MessageBoxResult.Yes)
                        _current.RemoveLinea((int) button.Tag, _current.PedidoEntradaID);
                }
            }
            else
                MessageBoxPridaBex.Show(TextResources.ErrorDeleteProductoInEntrega, "Pridabex");
        }

        #region Eventos CommandBinding

        /// <summary>
        /// Binds the AceptCompra command on Content to the two handlers below.
        /// </summary>
        private void InitCommandBinding()
        {
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.AceptCompra, aceptCompraCommandHandler, aceptCompraCanExecuteHandler));
        }

        /// <summary>
        /// Requires a non-blank invoice number. On confirmation the receipt is accepted, reloaded
        /// by its key so the view shows the stored state, and locked. Then the low-stock list is
        /// rebuilt and the search rerun.
        /// </summary>
        private void aceptCompraCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_detailContent.txtNumFactura.Text.Trim()))
            {
                MessageBoxPridaBex.Show(TextResources.ErrorNumFactura, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (MessageBoxPridaBex.Show(TextResources.QuestionAceptCompra, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                _current.Acept();
                var entregaKey = new PedidoProveedorEntradaRowKey { PedidoEntradaID = _current.PedidoEntradaID };
                _current = new PedidoEntradaItem(entregaKey);
                _detailContent.grdPedidoEntrada.DataContext = _current;
                _detailContent.grdItemSelector.IsEnabled = false;
                _detailContent.grdPedidoEntrada.IsEnabled = false;
                _detailContent.grpSearch.IsEnabled = false;
                _detailContent.dtpFechaEntrega.IsEnabled = false;
                _detailContent.txtNumFactura.IsEnabled = false;
                Pridabex.Windows.Cache.NotificationHoyCache.BuildBajoStockList();
                Search();
            }
        }

        /// <summary>
        /// Enables acceptance only for a current, saved receipt (nonzero ID) with Estado 1;
        /// otherwise CanExecute keeps its default.
        /// </summary>
        private void aceptCompraCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_current != null && _current.Estado == 1 && _current.PedidoEntradaID != 0)
                e.CanExecute = true;
        }

        #endregion Eventos CommandBinding 

        #endregion Methods
    }
}
