/*
 * Drives the supplier order screen: a search by supplier, date range, state, department and
 * category lists orders, and the selected row becomes `_current`, the order whose lines are shown
 * and edited. Digits and Back/Delete typed outside a text box are forwarded to the code box;
 * Enter, or a click in the product selector, resolves the code to a product and a supplier-product
 * link and adds a line to `_current`. `_current.Estado` decides which controls are enabled and
 * which commands can run: 1 allows editing, sending and cancelling, 2 allows reception, 2 or 3
 * allow mail or print, and any other value allows repeating. Each state-changing command updates
 * the order through `PedidoItem`, sets the search filter to the order's new state and searches
 * again. The mail body is built on a background worker from the `Pedido` and `LineaObjeto` classes
 * and shown in a preview dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Input;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Telerik.Windows.Controls;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using RadioButton = System.Windows.Controls.RadioButton;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using UserControl = System.Windows.Controls.UserControl;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Editing controller with New and Delete turned off; an order comes either from the selected
    /// search row or from a data dictionary holding a "proveedorID" key passed to init or activate.
    /// </summary>
    class PedidoProveedorController: EditBaseController
    {
        /// <summary>
        /// Supplier whose products were last loaded into the item selector. The same instance is
        /// reused and only its ProveedorID is rewritten, and it is compared with the current
        /// order's supplier to decide whether a reload is needed.
        /// </summary>
        private readonly ProveedorRowKey _provKeyOld;
        /// <summary>
        /// Order shown in the detail grid, or null when the search has no selection; the command
        /// handlers use it without a null check and rely on their CanExecute gates.
        /// </summary>
        private PedidoItem _current;
        private PedidoProveedorView _detailContent;
        private PedidoProveedorSearchParams _params;
        /// <summary>
        /// Created in OnInit, so OnInit must run before RefreshCurrentAsync is read without an
        /// order, because that getter calls ClearLists on it.
        /// </summary>
        private ItemSelectorController _itemController;

        public PedidoProveedorController()
        {
            _provKeyOld = new ProveedorRowKey();
        }

        public override bool AllowNew
        {
            get { return false; }
        }

        public override bool AllowDelete
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true only when the selected order's supplier differs from the loaded one: with
        /// supplier A loaded and an order for B selected it returns true, and for a second order of
        /// A it returns false. With no order it clears the selector lists and resets the key to
        /// Guid.Empty, so the next supplier chosen never matches.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get
            {
                if (_current != null)
                {
                    return _provKeyOld.ProveedorID != _current.Proveedor.ProveedorID;                  
                }
                _itemController.ClearLists();
                _provKeyOld.ProveedorID = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// The view is built on first access only, so the command bindings and event handlers below
        /// are attached exactly once.
        /// </summary>
        protected override System.Windows.Controls.Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new PedidoProveedorView(this);
                    InitCommandBinding();
                    _detailContent.lstProducto.MouseUp += LstProductoMouseUp;
                    
                    // Both category and class lists get the toggle selection behaviour from
                    // ToggleListBox's attached property.
                    _detailContent.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);

                    _detailContent.txtCodigo.PreviewKeyDown += TxtCodigoPreviewKeyDown;
                    // Registering for ButtonBase.ClickEvent catches clicks from any button inside
                    // the order lines list, including buttons in item templates, and sends them to
                    // OnClickEvent.
                    _detailContent.lsvLineasPedido.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                }

                return _detailContent;
            }
        }

        /// <summary>
        /// Created lazily with no supplier filter and a range from 30 days before today to midnight
        /// after today, so orders dated any time today are included. OnExecSearch reads _params
        /// directly, so this getter must have run first.
        /// </summary>
        public override SearchParams SearchParams
        {
            get
            {
                return _params ?? (_params = new PedidoProveedorSearchParams()
                {
                    ProveedorID = Guid.Empty,
                    FechaInicial = DateTime.Now.Date.AddDays(-30),
                    FechaFinal = DateTime.Now.Date.AddDays(1)
                });
            }
        }

        public override bool NeedPreviewInput
        {
            get { return true; }
        }

        /// <summary>
        /// Input whose source is a TextBox is left alone. Elsewhere Back and Delete are raised
        /// again as KeyDown on the code box, so the scanned code can be corrected without focusing
        /// it, and the original key is marked handled. Return adds the code when an order is shown.
        /// </summary>
        public override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Back:
                case Key.Delete:
                    var uie = _detailContent.txtCodigo;

                    // A new event with timestamp 0 and the same key; setting Source to the code
                    // box makes its handlers see the key as typed there.
                    var keyEvent = new KeyEventArgs(Keyboard.PrimaryDevice,
                                          Keyboard.PrimaryDevice.ActiveSource, 0, e.Key);
                    keyEvent.RoutedEvent = UIElement.KeyDownEvent;
                    keyEvent.Source = uie;
                    uie.RaiseEvent(keyEvent);
                    e.Handled = true;

                    break;
                case Key.Return:
                    if (_current != null)
                    {
                        SearchItem();
                    }
                    break;
            }
        }

        /// <summary>
        /// Outside text boxes, text containing any non-digit is swallowed. Digits, such as a
        /// scanner's burst, are raised again as TextInput on the code box. An empty string passes
        /// the TrueForAll check and is forwarded too.
        /// </summary>
        public override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }

            if (!Array.TrueForAll(e.Text.ToCharArray(), char.IsNumber))
            {
                e.Handled = true;
                return;
            }

            var uie = _detailContent.txtCodigo;

            var composition = new TextComposition(InputManager.Current, uie, e.Text);
            var newEvent = new TextCompositionEventArgs(Keyboard.PrimaryDevice, composition);

            newEvent.RoutedEvent = UIElement.TextInputEvent;

            uie.RaiseEvent(newEvent);
        }

        /// <summary>
        /// Return typed inside the code box triggers the search here, since OnPreviewKeyDown
        /// ignores events whose source is a TextBox.
        /// </summary>
        private void TxtCodigoPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return
                && e.Key != Key.Return)
            {
                return;
            }

            if (_current != null)
            {
                SearchItem();    
            }
        }

        /// <summary>
        /// Only a code that parses as a long goes on: "00123" becomes 123, while "12A" or a number
        /// beyond the long range is ignored without any message.
        /// </summary>
        private void SearchItem()
        {
            if (string.IsNullOrEmpty(_detailContent.txtCodigo.Text))
            {
                return;
            }

            long codProducto = 0;

            if (!long.TryParse(_detailContent.txtCodigo.Text, out codProducto))
            {
                return;
            }

            SearchItem(codProducto);
        }

        /// <summary>
        /// Resolves a code to a product and supplier-product link, then adds a line. The code is
        /// tried first as a product ID; failing that, the code box text is matched against this
        /// supplier's references. When called from the product list, that fallback still compares
        /// the code box text rather than the clicked ID.
        /// </summary>
        private void SearchItem(long codProducto)
        {
            var prodKey = new ProductoRowKey() { ProductoID = codProducto };
            ProductoRow producto = null;

            try
            {
                // A deleted product, or an ArgumentException from the lookup, leaves producto
                // null, so the code is then treated as a supplier reference.
                producto = Service.Catalogo.GetProducto(prodKey);

                if (producto != null
                    && producto.Eliminado)
                {
                    producto = null;
                }
            }
            catch (ArgumentException)
            {
            }

            var provKey = new ProveedorRowKey() { ProveedorID = _current.Proveedor.ProveedorID };
            ProveedorProducto proveedorProducto = null;
            List<ProveedorProducto> listaProveedorProducto;

            // No product with that ID: a reference equal to the typed text is searched; with no
            // match the user is told and the code box cleared.
            if (producto == null)
            {
                listaProveedorProducto = Service.Catalogo.GetProductosByProveedor(provKey);
                proveedorProducto = listaProveedorProducto.FirstOrDefault(prod => prod.Referencia == _detailContent.txtCodigo.Text);

                if (proveedorProducto == null)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _detailContent.txtCodigo.Clear();
                    return;
                }

                prodKey = new ProductoRowKey() { ProductoID = proveedorProducto.ProductoID };
                // The product is reloaded by the ID the matched reference points to.
                producto = Service.Catalogo.GetProducto(prodKey);
            }
            else
            {
                // The product exists; when this supplier has no link for it, the typed text is
                // tried as a reference. If that also fails the user is asked, and on Yes the line
                // is added with a null supplier-product.
                listaProveedorProducto = Service.Catalogo.GetProveedorProductoByProductoID(provKey, prodKey);
                if (listaProveedorProducto == null
                    || listaProveedorProducto.Count == 0)
                {
                    listaProveedorProducto = Service.Catalogo.GetProductosByProveedor(provKey);
                    proveedorProducto = listaProveedorProducto.FirstOrDefault(prod => prod.Referencia == _detailContent.txtCodigo.Text);
                    if (proveedorProducto == null
                        && MessageBoxPridaBex.Show(TextResources.QuestionAddProductPedido1
                            + Environment.NewLine
                            + TextResources.QuestionAddProductPedido2, "Pridabex", MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question) == MessageBoxResult.No)
                    {
                        _detailContent.txtCodigo.Clear();
                        return;
                    }
                }
                else
                {
                    // With several links for the product, the first returned is used.
                    proveedorProducto = listaProveedorProducto.FirstOrDefault();
                }
            }
            
            // The quantity box value goes through Convert.ToInt32; for a fractional number this
            // rounds half to even, so 2.5 gives 2 and 3.5 gives 4.
            _current.AddLinea(producto, proveedorProducto, Convert.ToInt32(_detailContent.txtCantidad.Value));

            if (_detailContent.lsvLineasPedido.Items.Count > 0)
            {
                // Scrolls to the last item in the list so the end of the order is in view after
                // the add.
                _detailContent.lsvLineasPedido.ScrollIntoView(
                    _detailContent.lsvLineasPedido.Items[_detailContent.lsvLineasPedido.Items.Count - 1]);
            }

            // Resets quantity to 1 and empties the code box, ready for the next scan.
            _detailContent.txtCantidad.Value = 1;
            _detailContent.txtCodigo.Clear();
            ChangeState(EditBaseControllerState.View);
        }

        /// <summary>
        /// Handles every button click inside the lines list. In state 1, after confirmation, the
        /// line whose index is in the button's Tag is removed, so Tag must hold a boxed int. In any
        /// other state an error message is shown instead.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            if (_current == null)
            {
                return;
            }

            if (_current.Estado == 1)
            {
                var boton = e.OriginalSource as System.Windows.Controls.Button;

                if (boton != null
                    && MessageBoxPridaBex.Show(TextResources.QuestionDeleteProductoInPedido, "Pridabex",
                                               MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                    MessageBoxResult.Yes)
                {
                    _current.RemoveLinea((int)boton.Tag);
                }
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorDeleteProductoInPedido, "Pridabex");    
            }
        }

        #region Main

        /// <summary>
        /// Turns the search parameters into row keys; an empty supplier Guid comes from the default
        /// parameters when no supplier was chosen.
        /// </summary>
        protected override IList OnExecSearch()
        {
            var provKey = new ProveedorRowKey { ProveedorID = _params.ProveedorID };
            var estado = new PedidoProveedorEstadoRowKey() {PedidoProveedorEstadoID = _params.EstadoID};

            return Service.Compra.SearchPedidoProveedor(provKey, _params.FechaInicial, _params.FechaFinal,
                                                        estado, _params.Departamento, _params.Categoria, String.Empty);
        }

        /// <summary>
        /// _detailContent is used directly, so the view must already exist here. Without a
        /// "proveedorID" entry the screen just waits for a search; with one, a new unsaved order is
        /// built from the data and bound.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);

            _itemController = new ItemSelectorController();
            _detailContent.grdItemSelector.DataContext = _itemController;

            if (data == null || !data.ContainsKey("proveedorID"))
            {
                return;
            }
            InitInsert();
            InitPedido(data);
            _detailContent.grdPedidoProveedor.DataContext = _current;
            _detailContent.grdPedidoProveedor.IsEnabled = true;
            RefreshProductos();
            
        }

        /// <summary>
        /// Without "proveedorID" the enable state is reapplied from the current order, which is
        /// editable only in state 1, and the grid is rebound. With it, any selected order is
        /// replaced by a fresh one built from the data, and all editing controls are enabled.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            if (data == null || !data.ContainsKey("proveedorID"))
            {
                var result = _current != null && _current.Estado == 1;

                _detailContent.grdItemSelector.IsEnabled = result;
                _detailContent.dtpFechaPedido.IsEnabled = result;
                _detailContent.grpSearch.IsEnabled = result;    
                
                _detailContent.grdPedidoProveedor.DataContext = _current;
                RefreshProductos();
                return;
            }

            InitInsert();
            InitPedido(data);

            _detailContent.grdPedidoProveedor.DataContext = _current;
            _detailContent.grdPedidoProveedor.IsEnabled = true;

            _detailContent.grdItemSelector.IsEnabled = true;
            _detailContent.dtpFechaPedido.IsEnabled = true;
            _detailContent.grpSearch.IsEnabled = true;

            RefreshProductos();
        }

        /// <summary>
        /// data["proveedorID"] must hold a boxed Guid for the cast. "productos" and "cantidades"
        /// must be a List&lt;long&gt; and a List&lt;double&gt;, and they win over "lineas" when
        /// both are given.
        /// </summary>
        private void InitPedido(Dictionary<string, object> data)
        {
            var provKey = new ProveedorRowKey {ProveedorID = (Guid) data["proveedorID"]};
            _current = new PedidoItem(provKey);

            if (data.ContainsKey("productos") && data.ContainsKey("cantidades"))
            {
                var listaIDProducto = data["productos"] as List<long>;
                var listaCantidades = data["cantidades"] as List<double>;

                // Lines are added only when both lists have the same length: three IDs with two
                // quantities add nothing.
                if (listaIDProducto.Count == listaCantidades.Count)
                {
                    for (int i = 0; i < listaIDProducto.Count; i++)
                    {
                        _current.AddLinea(listaIDProducto[i], Convert.ToInt32(listaCantidades[i]));
                    }
                }

            }
            else if (data.ContainsKey("lineas"))
            {
                // "lineas" must hold a List<PedidoProveedorEntradaLineaRow>; each quantity is
                // converted to int, as above.
                var lineas = (List<PedidoProveedorEntradaLineaRow>)data["lineas"];

                foreach (var linea in lineas)
                {
                    _current.AddLinea(linea.ProductoID, Convert.ToInt32(linea.Cantidad));
                }
            }
        }

        protected override void OnSearchCurrentChanged(object current)
        {
            RefreshLineasPedido(current);
        }

        /// <summary>
        /// After a search, returns the row whose ID matches the current order so the selection
        /// stays on it; returns null when there is no order or no match. The view must be a
        /// List&lt;PedidoProveedorSearchResult&gt;.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (_current != null)
            {
                var localizado =
                    (view as List<PedidoProveedorSearchResult>).FirstOrDefault(
                        item => item.PedidoProveedorID == _current.PedidoID);
                return localizado;
            }

            return null;
        }

        /// <summary>
        /// Names the table and key used when a single field is written straight to the database;
        /// _current must not be null.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "pedidoProveedor";
            tableKeyName = "pedidoProveedorID";
            tableKeyValue = _current.PedidoID;
        }

        /// <summary>
        /// Ecritura directa en la base de datos del control
        /// </summary>
        protected override bool DoUpdate(System.Windows.Controls.Control control)
        {
            // The date picker is written here: the property name comes from the path of its
            // SelectedDate binding, and the value comes from _current.Fecha. Other controls go to
            // the base.
            if (control == _detailContent.dtpFechaPedido)
            {
                var propName = String.Empty;
                propName = BindingOperations.GetBinding(control, Telerik.Windows.Controls.RadDatePicker.SelectedDateProperty).Path.Path;

                DateTime? valor = _current.Fecha;
                return DoInternalUpdate(propName, valor);
            }

            return base.DoUpdate(control);
        }

        #endregion

        /// <summary>
        /// No selected row clears the order and disables editing. A new PedidoItem is built only
        /// when the selected ID differs, so choosing the same row again keeps the in-memory order
        /// and its binding.
        /// </summary>
        protected void RefreshLineasPedido(object current)
        {
            var pedido = current as PedidoProveedorSearchResult;

            if (pedido == null)
            {
                _current = null;
                _detailContent.grdPedidoProveedor.DataContext = _current;
                _detailContent.grdItemSelector.IsEnabled = false;
                _detailContent.dtpFechaPedido.IsEnabled = false;
                _detailContent.grpSearch.IsEnabled = false;
                return;
            }

            if (_current == null)
            {
                var key = new PedidoProveedorRowKey { PedidoProveedorID = pedido.PedidoProveedorID };
                _current = new PedidoItem(key);
                _detailContent.grdPedidoProveedor.DataContext = _current;
            }
            else if (_current.PedidoID != pedido.PedidoProveedorID)
            {
                var key = new PedidoProveedorRowKey { PedidoProveedorID = pedido.PedidoProveedorID };
                _current = new PedidoItem(key);
                _detailContent.grdPedidoProveedor.DataContext = _current;
            }

            // Only state 1 leaves the item selector, date and search group enabled.
            if (_current.Estado != 1)
            {
                _detailContent.grdItemSelector.IsEnabled = false;
                _detailContent.dtpFechaPedido.IsEnabled = false;
                _detailContent.grpSearch.IsEnabled = false;
                return;
            }

            _detailContent.grdItemSelector.IsEnabled = true;
            _detailContent.dtpFechaPedido.IsEnabled = true;
            _detailContent.grpSearch.IsEnabled = true;
        }

        /// <summary>
        /// Storing the supplier in _provKeyOld makes RefreshCurrentAsync return false for this
        /// supplier until another is selected; the selector then reloads for it. Nothing is
        /// returned.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
            _provKeyOld.ProveedorID = _current.Proveedor.ProveedorID;
            _itemController.Refresh(_provKeyOld);
        }

        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.dtpFechaPedido);
        }

        /// <summary>
        /// Acts only when the clicked element is exactly a Rectangle; the type check is exact, so
        /// derived shapes are ignored. The selected item's ItemID is then used as the product code.
        /// </summary>
        private void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(System.Windows.Shapes.Rectangle))
            {
                var itemEncontrado = _detailContent.lstProducto.SelectedItem as ItemSearchResult;
                if (itemEncontrado != null)
                {
                    SearchItem(itemEncontrado.ItemID);
                }
            }
        }

        /// <summary>
        /// Records the order's supplier and reloads the selector with both flags true; does nothing
        /// when no order is shown.
        /// </summary>
        public void RefreshProductos()
        {
            if (_current == null)
            {
                return;
            }

            _provKeyOld.ProveedorID = _current.Proveedor.ProveedorID;

            _itemController.Refresh(true, true, _provKeyOld);
        }

        #region Comandos

        /// <summary>
        /// Seven commands are bound on the screen's content. Each CanExecute handler below sets
        /// true only when its condition holds and otherwise leaves the default false.
        /// </summary>
        private void InitCommandBinding()
        {
            Content.CommandBindings.Add(new CommandBinding(EditCommands.CreateOrder, nuevoPedidoCommandHandler, nuevoPedidoCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.CancelPedido, cancelPedidoCommandHandler, cancelPedidoCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.SendPedido, sendPedidoCommandHandler, sendPedidoCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.BajoStock, bajoStockCommandHandler, bajoStockCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.CreateCompra, createCompraCommandHandler, createCompraCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.RepetirPedido, repetirPedidoCommandHandler, repetirPedidoCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(TpvCommands.MailOrPrint, MailOrPrintCommandHandler, MailOrPrintCanExecuteHandler));
        }

        private static void nuevoPedidoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private static void nuevoPedidoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// After confirmation the order is cancelled, then the search filter is set to the order's
        /// new state and the list is searched again.
        /// </summary>
        private void cancelPedidoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if ((MessageBoxPridaBex.Show(TextResources.QuestionCancelPedido, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != MessageBoxResult.Yes))
            {
                return;
            }
            _current.Cancel();
            _params.EstadoID = _current.Estado;
            Search();
        }

        private void cancelPedidoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only a saved order (non-zero ID) in state 1 can be cancelled.
            if (_current != null
                && _current.Estado == 1
                && _current.PedidoID != 0)
            {
                e.CanExecute = true;
            }
        }

        private void sendPedidoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            EnviarCorreoProveedor(_current);
            Search();
        }

        private void MailOrPrintCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            EnviarCorreoProveedor(_current);
        }

        private void MailOrPrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mail or print needs an order in state 2 or 3 that is saved and a UserMail setting
            // that is not empty.
            if (_current != null)
            {
                if (_current.Estado == 2 || _current.Estado == 3)
                {
                    if (_current.PedidoID != 0 && Parameters.Default.UserMail != "")
                    {
                        e.CanExecute = true;
                    }
                }
            }
        }

        /// <summary>
        /// The parameter hides the field, so both lambdas use the order passed in, even if the
        /// selection changes before the worker finishes; Send then acts on that order.
        /// </summary>
        private void EnviarCorreoProveedor(PedidoItem _current)
        {
            var worker = new System.ComponentModel.BackgroundWorker();
            Pedido data = null;
            string body = "";

            worker.DoWork += (sender, e) =>
            {
                // Built on the worker thread. GetEmpresa is called six times, once per company
                // field, and Cp joins the postal code and city with five spaces.
                data = new Pedido
                {
                    NombreProveedor = _current.Proveedor.Nombre,
                    ContactoProveedor = _current.Proveedor.Contacto,
                    DireccionProveedor = _current.Proveedor.Domicilio,
                    MailProveedor = _current.Proveedor.Email,
                    TelefonoProveedor = _current.Proveedor.TelefonoFijo,
                    CifProveedor = _current.Proveedor.Cif,
                    Nombre = Service.Sistema.GetEmpresa().Nombre,
                    Cif = Service.Sistema.GetEmpresa().Cif,
                    Direccion = Service.Sistema.GetEmpresa().Direccion,
                    Cp = Service.Sistema.GetEmpresa().Cp + "     " + Service.Sistema.GetEmpresa().Ciudad,
                    Telefono = Service.Sistema.GetEmpresa().Telefono,
                    FechaPedido = _current.Fecha.ToShortDateString(),
                    ImpuestoRE = _current.TotalImpuestos.ToString(),
                    BaseImponible = _current.BaseImponible.ToString(),
                    Total = _current.Total.ToString()
                };

                // Each order line is turned into strings for the XSL template, using the worker
                // thread's culture for number formats.
                List<LineaObjeto> lineas = (from linea in _current.Lineas
                                        let appe = linea
                                        select new LineaObjeto()
                                        {
                                            Nombre = appe.Nombre,
                                            Cantidad = appe.Cantidad.ToString(),
                                            Subtotal = appe.SubTotal.ToString(),
                                            Coste = appe.Coste.ToString()
                                        }).ToList();

                data.Lineas = lineas;

                // Any exception thrown here, including from the transform, comes back as e.Error
                // in the completion handler.
                body = Service.Notification.CreateNotificationFromXslString(data, Pridabex.Windows.Properties.Resources.MailProveedor);
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Any failure in building the body only shows its message; no dialog opens and the
                // state is left unchanged.
                if (e.Error != null)
                {
                    MessageBoxPridaBex.Show(e.Error.Message, "Pridabex");
                    return;
                }

                // The preview opens with the supplier's address filled in. Only when it returns
                // true and the order is still in state 1 is the order sent, with the filter set to
                // its new state and the list searched again; for states 2 and 3 the dialog changes
                // nothing.
                if (new VistaPreliminarMail(_current.Estado, body, data) { txtDestinatario = { Text = _current.Proveedor.Email }, ProveedorNombre = _current.Proveedor.Nombre, FechaPedido = _current.Fecha.ToShortDateString() }.CustomShowDialog().Value)
                {
                    if (_current.Estado == 1)
                    {
                        _current.Send();
                        _params.EstadoID = _current.Estado;
                        Search();
                    }
                }
            };

            // This returns at once, so callers such as sendPedidoCommandHandler go on, and run
            // Search, before the preview dialog opens and before Send changes the state. After
            // Send, the list is searched again with the new EstadoID.
            worker.RunWorkerAsync();
        }

        private void sendPedidoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same gate as cancelling: a saved order in state 1.
            if (_current != null
                && _current.Estado == 1
                && _current.PedidoID != 0)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// After confirmation, low-stock products are added to the current order and the list is
        /// searched again with the unchanged filter.
        /// </summary>
        private void bajoStockCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionAddProductLowStock, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                _current.InsertProductosBajoStock();
                Search();
            }
        }

        private void bajoStockCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_current != null
                && _current.Estado == 1)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// After confirmation, the reception screen is opened with the supplier and the order
        /// lines. The order is marked received only after that call, then the filter moves to its
        /// new state.
        /// </summary>
        private void createCompraCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionReceptPedido, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                var data = new Dictionary<string , object>
                {
                    {"proveedorID",_current.Proveedor.ProveedorID},
                    {"lineas", _current.Lineas }
                };
                PantallaController.Show(typeof(EntradaPedidoController), data);

                _current.Recepcion();
                _params.EstadoID = _current.Estado;
                Search();
            }
        }

        private void createCompraCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reception is allowed only in state 2.
            if (_current != null
                && _current.Estado == 2)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// The order is cloned on the service by ID and the filter is set to state 1.
        /// OnLocalizarRegistro then looks for the original order's ID in the new list.
        /// </summary>
        private void repetirPedidoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionClonePedido, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                PedidoProveedorRowKey key = new PedidoProveedorRowKey();
                key.PedidoProveedorID = _current.PedidoID;
                Service.Compra.ClonePedidoProveedor(key);
                _params.EstadoID = 1;
                Search();
            }
        }

        private void repetirPedidoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Repeating is offered for any state other than 1.
            if (_current != null
                && _current.Estado != 1)
            {
                e.CanExecute = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// One order line as preformatted strings, used in the mail template data.
    /// </summary>
    public class LineaObjeto
    {
        public string Nombre { get; set; }

        public string Cantidad { get; set; }

        public string Subtotal { get; set; }

        public string Coste { get; set; }
    }

    /// <summary>
    /// Data passed to the XSL mail transform: supplier fields, company fields taken from
    /// GetEmpresa, totals as strings, and the lines. Comentario is not set by this controller.
    /// </summary>
    public class Pedido
    {
        public List<LineaObjeto> Lineas { get; set; }

        public string NombreProveedor { get; set; }

        public string ContactoProveedor { get; set; }

        public string DireccionProveedor { get; set; }

        public string MailProveedor { get; set; }

        public string TelefonoProveedor { get; set; }

        public string CifProveedor { get; set; }

        public string Nombre { get; set; }

        public string Cif { get; set; }

        public string Direccion { get; set; }

        public string Cp { get; set; }

        public string Telefono { get; set; }

        public string FechaPedido { get; set; }

        public string ImpuestoRE { get; set; }

        public string BaseImponible { get; set; }

        public string Total { get; set; }

        public string Comentario { get; set; }
    }
}
