/*
 * Drives the supplier screen: it fills a detail view from the purchasing service when a search
 * result is picked or a supplier ID is passed in, and it handles insert, update and delete.
 * Picking a supplier runs RefreshCurrent, which loads the row at once and shows loading
 * placeholders. OnSearchCurrentChangedAsync gathers the product and history lists into a
 * ProveedorDataAsync, and OnRefreshCurrentAsync binds them and swaps the placeholders back out.
 * The loaded row is held in _current, which the command guards, validators and save paths all
 * read. When an insert or update fails on a duplicate name, the user is offered the chance to
 * reactivate a deleted supplier that has the same name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using ixsaNex.Pridabex.Data;
using Pridabex.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source.Base;
using Pridabex.Windows.Controller;
using System.Windows;
using System.Windows.Data;
using Pridabex.Windows.Properties;
using System.Collections;
using Pridabex.Windows.Controller.SearchParam;
using System.Linq;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Controlador de la ficha de proveedor y del formulario de relación-búsqueda de proveedores
    /// </summary>
    class ProveedorController : EditBaseController
    {
        /// <summary>
        /// Holds the CIF text as it stood when the CIF box last gained focus.
        /// </summary>
        private string _cif;
        /// <summary>
        /// Null until a supplier is loaded, and set back to null after a delete or when OnActivate
        /// finds no saved supplier.
        /// </summary>
        public ixsaNex.Pridabex.Data.Entities.ProveedorRow Current { get { return _current; } }
        ProveedorRow _current;

        Proveedor _detailContent;
        /// <summary>
        /// Builds the Proveedor view only on first access, hooks the focus handlers and adds the
        /// command bindings; later reads return the same instance. Most methods below use
        /// _detailContent directly, so they depend on this getter having already run.
        /// </summary>
        protected override Control DetailContent
        {
            get
            {
                if (null == _detailContent)
                {
                    _detailContent = new Proveedor(this);
                    _detailContent.txtCIF.GotFocus += new RoutedEventHandler(TxtCifGotFocus);
                    _detailContent.txtCIF.LostFocus += new RoutedEventHandler(TxtCifLostFocus);
                    _detailContent.txtNombre.LostFocus += new RoutedEventHandler(txtNombreLostFocus);
                    // The bindings go into this.Content.CommandBindings, so calling this inside
                    // the one-time branch keeps them from being added twice.
                    InitCommandBinding();
                    Classic = true;
                }
                return _detailContent;
            }
        }

        /// <summary>
        /// On leaving the name box in Edit state, an emptied box gets the stored name back, and the
        /// controller then returns to View.
        /// </summary>
        void txtNombreLostFocus(object sender, RoutedEventArgs e)
        {
            if (State == EditBaseControllerState.Edit)
            {
                if (string.IsNullOrEmpty(_detailContent.txtNombre.Text))
                    _detailContent.txtNombre.Text = _current.Nombre;
                State = EditBaseControllerState.View;
            }
        }

        private ProveedorSearchParams _params;
        /// <summary>
        /// _params is created here on first read; OnExecSearch reads the field directly, so this
        /// property must have been read before a search runs.
        /// </summary>
        public override SearchParams SearchParams
        {
            get
            {
                return _params ?? (_params = new ProveedorSearchParams());
            }
        }

        /// <summary>
        /// Fixed at true for this controller; OnSearchCurrentChangedAsync and OnRefreshCurrentAsync
        /// below carry the product and history loading.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Deletion also needs a loaded supplier with a non-empty ID, so a new row that has not
        /// been saved yet (ID still Guid.Empty) cannot be deleted.
        /// </summary>
        public override bool IsDeleteAllowed
        {
            get
            {
                if (base.IsDeleteAllowed)
                {
                    if (_current != null)
                        return !_current.ProveedorID.Equals(Guid.Empty);
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns a fresh key holding only the current supplier's ID, or null when no supplier is
        /// loaded.
        /// </summary>
        public ProveedorRowKey ControllerKey
        {
            get
            {
                if (_current == null)
                    return null;
                else
                    return new ProveedorRowKey()
                        {
                            ProveedorID = this._current.ProveedorID
                        };
            }
        }

        public delegate void ProveedorDelegate();

        #region CommandHandlers

        /// <summary>
        /// Opens the supplier-order screen and passes the current supplier's ID under the
        /// "proveedorID" key.
        /// </summary>
        private void CreateOrderCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (_current != null)
            {
                var param = new Dictionary<string, object>();
                param.Add("proveedorID", _current.ProveedorID);
                // New form
                PantallaController.Show(typeof(PedidoProveedorController), param);
            }
        }

        private void CreateOrderCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only for a saved supplier (new Guid() equals Guid.Empty) that lists at least
            // one product, and not while adding. For example, a supplier with 3 products in View
            // state enables the command, and the same supplier in Add state does not.
            if (this._current == null || this._current.ProveedorID == new Guid() || this._detailContent.lvProductoProveedor.Items.Count == 0)
                e.CanExecute = false;
            else
                e.CanExecute = this.State != EditBaseControllerState.Add;
        }

        /// <summary>
        /// Opens the goods-receipt screen and passes the supplier ID under "proveedorID"; it does
        /// nothing when no supplier is loaded.
        /// </summary>
        private void CreatePurchaseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (_current == null)                
                return;
            var param = new Dictionary<string, object>()
                {
                    { "proveedorID", this._current.ProveedorID }
                };
            PantallaController.Show(typeof(EntradaPedidoController), param);
        }

        private void CreatePurchaseCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same guard as CreateOrderCanExcecuteHandler: a saved supplier, at least one
            // product, and not in Add state.
            if (this._current == null || this._current.ProveedorID == new Guid() || this._detailContent.lvProductoProveedor.Items.Count == 0)
            {
                e.CanExecute = false;
            }
            else
                e.CanExecute = this.State != EditBaseControllerState.Add;
        }

        private void ViewDetallesPedidoProveedorEntradaHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is converted to an int and used as the receipt ID of the
            // details dialog.
            new DetallesPedidoProveedor(new PedidoProveedorEntradaRowKey() { PedidoEntradaID = Convert.ToInt32(e.Parameter) }).CustomShowDialog();
        }

        private static void ViewDetallesPedidoProveedorHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is converted to an int and used as the order ID; no instance
            // state is used, so the handler is static.
            new DetallesPedidoProveedor(new PedidoProveedorRowKey() { PedidoProveedorID = Convert.ToInt32(e.Parameter) }).CustomShowDialog();
        }


        private void EnviarSMSHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command can only run after EnviarSMSCanExecuteHandler enables it, and that needs
            // ValidateTelephone to find a loaded supplier with a valid mobile number.
            new EnvioSMS(_current.TelefonoMovil,null).CustomShowDialog();
        }


        private void EnviarSMSCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            int resultado = this.ValidateTelephone();
            // ValidateTelephone returns 1 for a usable mobile number and 0 otherwise.
            e.CanExecute = resultado != 0;
        }
        
        private void EnviarMailHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The address is trimmed and lower-cased before it goes to the email dialog.
            new SendEmailView(_current.Email.Trim().ToLower()).CustomShowDialog();
        }


        private void EnviarMailCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            int resultado = this.ValidateEmail();
            string mailUser = Parameters.Default.UserMail;
            // Both are required: a plausible supplier address from ValidateEmail and a non-empty
            // user mail setting.
            if (resultado == 0 || mailUser.Length == 0)
                e.CanExecute = false;
            else
                e.CanExecute = true;
        }
        #endregion

        /// <summary>
        /// When data carries a "proveedorID", loads that supplier, expands the form, selects its
        /// row in the result list and enables the main grid. The category list is rebuilt either
        /// way.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);
            if (data != null && data.ContainsKey("proveedorID"))
            {
                // The cast throws if the value stored under "proveedorID" is not a Guid.
                this.RefreshCurrent((Guid)data["proveedorID"]);
                this.Expand();
                int cuenta = 0;
                // Counts the rows that come before the match. For example, a match in the third
                // row leaves cuenta at 2. With no match, cuenta ends equal to Items.Count, and the
                // check below leaves the selection alone.
                foreach (ProveedorSearchResult reg in ((FormBase)this.Content).lvResult.Items)
                {
                    if (reg.ProveedorID.Equals(_current.ProveedorID))
                        break;
                    cuenta++;
                }
                if (cuenta < ((FormBase)this.Content).lvResult.Items.Count)
                {
                    ((FormBase)this.Content).lvResult.SelectedIndex = cuenta;
                }
                ((FormBase)this.Content).grdMain.IsEnabled = true;
            }

            
            // Clears the category selection so no category filter starts out selected; the
            // Add-info button starts hidden.
            _detailContent.lstCategoria.ItemsSource = this.AllCategorysWithProductsRelated();
            _detailContent.lstCategoria.SelectedItem = null;
            _detailContent.btnAddInfo.Visibility = System.Windows.Visibility.Hidden;            
        }

        /// <summary>
        /// Returns the categories that have at least one product matching the current product-name
        /// search. A product belongs to a category when its Categoria text equals the category's
        /// Nombre.
        /// </summary>
        private List<CategoriaRow> AllCategorysWithProductsRelated()
        {
            // Categorias 

            var prods = Service.Catalogo.SearchProducto(null, string.Empty, _detailContent.txtSearchNombreProducto.Text, string.Empty, string.Empty, string.Empty, null, null, null);
            // Pairs every category with every product, keeps the pairs whose names match, then
            // removes repeats with Distinct. For example, categories A, B and C with products
            // p1(A), p2(A) and p3(C) give A, A, C and then A, C. The work grows with categories
            // times products.
            return Service.Catalogo
                    .GetAllCategoria()
                    .SelectMany(c => prods, (c, p) => new { C = c, P = p })
                    .Where(a => a.C.Nombre == a.P.Categoria)
                    .Select(a => a.C)
                    .Distinct()
                    .ToList();
        }


        /// <summary>
        /// Always returns to View first, then takes one of three paths: load the supplier passed in
        /// data, reload the saved current supplier, or clear the view when there is none. The
        /// category list is then rebuilt.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            this.ChangeState(EditBaseControllerState.View);
            if (data != null && data.ContainsKey("proveedorID"))
            {
                this.RefreshCurrent((Guid)data["proveedorID"]);
                this.Expand();
                int cuenta = 0;
                // Uses the same position search as OnInit, so the passed supplier is selected in
                // the result list when it is there.
                foreach (ProveedorSearchResult reg in ((FormBase)this.Content).lvResult.Items)
                {
                    Guid proveedorID = reg.ProveedorID;
                    if (proveedorID.Equals(_current.ProveedorID))
                        break;
                    cuenta++;
                }
                if (cuenta < ((FormBase)this.Content).lvResult.Items.Count)
                {
                    ((FormBase)this.Content).lvResult.SelectedIndex = cuenta;
                }
            }
            else
            {
                // An unsaved row has an empty ID, so it is discarded rather than reloaded.
                if (_current != null && _current.ProveedorID != new Guid())
                {
                    this.RefreshCurrent(_current.ProveedorID);
                }
                else
                {
                    _current = null;
                    _detailContent.DataContext = null;                    
                    this.ChangeState(EditBaseControllerState.View);
                    ((FormBase)this.Content).grdMain.IsEnabled = false;
                     // No supplier is loaded, so the async path does not run; the product list is
                     // filled straight from the product search.
                     _detailContent.lstProducto.ItemsSource =
                                Service.Catalogo.SearchProducto(null, string.Empty, _detailContent.txtSearchNombreProducto.Text, string.Empty, string.Empty, string.Empty, null, null, null);
                }
            }
            
            _detailContent.lstCategoria.ItemsSource = this.AllCategorysWithProductsRelated();
            _detailContent.lstCategoria.SelectedItem = null;
            _detailContent.btnAddInfo.Visibility = System.Windows.Visibility.Hidden;
        }

       
        void TxtCifGotFocus(object sender, RoutedEventArgs e)
        {
            // Saves the CIF as it was when editing began.
            _cif = _detailContent.txtCIF.Text;
        }

        void TxtCifLostFocus(object sender, RoutedEventArgs e)
        {                                        
        }


        /// <summary>
        /// Binds six commands to the content. The two view-details bindings have no CanExecute
        /// handler, so WPF treats them as always able to run.
        /// </summary>
        private void InitCommandBinding()
        {
            var crearPedidoCmdBinding = new CommandBinding(EditCommands.CreateOrder, CreateOrderCommandHandler, CreateOrderCanExcecuteHandler);
            var crearEntradaCmdBinding = new CommandBinding(EditCommands.CreatePurchase, CreatePurchaseCommandHandler, CreatePurchaseCanExcecuteHandler);
            var viewDetallesPedidoCmdBinding = new CommandBinding(ProveedorCommands.ViewDetallesPedidoProveedor, ViewDetallesPedidoProveedorHandler);
            var viewDetallesPedidoEntradaCmdBinding = new CommandBinding(ProveedorCommands.ViewDetallesPedidoProveedorEntrada, ViewDetallesPedidoProveedorEntradaHandler);
            var enviarSMSCommandBinding = new CommandBinding(ProveedorCommands.EnviarSMS, EnviarSMSHandler, EnviarSMSCanExecuteHandler);
            var enviarMailCommandBinding = new CommandBinding(ProveedorCommands.EnviarMail, EnviarMailHandler, EnviarMailCanExecuteHandler);

            this.Content.CommandBindings.Add(crearPedidoCmdBinding);
            this.Content.CommandBindings.Add(crearEntradaCmdBinding);
            this.Content.CommandBindings.Add(viewDetallesPedidoCmdBinding);
            this.Content.CommandBindings.Add(viewDetallesPedidoEntradaCmdBinding);
            this.Content.CommandBindings.Add(enviarSMSCommandBinding);
            this.Content.CommandBindings.Add(enviarMailCommandBinding);
        }

        /// <summary>
        /// Gives the base class the table name, key column and key value for field updates, so
        /// _current must not be null here.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "proveedor";
            tableKeyName = "proveedorid";
            tableKeyValue = _current.ProveedorID;
        }
        protected override IList OnExecSearch()
        {
            // Searches suppliers by name, CIF, contact, landline and mobile, all taken from the
            // search parameters.
            return Service.Compra.SearchProveedor(_params.Nombre, _params.CIF, _params.Contacto, _params.TelefonoFijo, _params.TelefonoMovil);
        }

        /// <summary>
        /// Registers the twelve text boxes of the supplier form with the base class.
        /// </summary>
        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.txtNombre);
            RegisterDataControl(_detailContent.txtCIF);
            RegisterDataControl(_detailContent.txtCodPostal);
            RegisterDataControl(_detailContent.txtContacto);
            RegisterDataControl(_detailContent.txtDomicilio);
            RegisterDataControl(_detailContent.txtEmail);
            RegisterDataControl(_detailContent.txtFax);
            RegisterDataControl(_detailContent.txtPoblacion);
            RegisterDataControl(_detailContent.txtProvincia);
            RegisterDataControl(_detailContent.txtTelFijo);
            RegisterDataControl(_detailContent.txtTelMovil);
            RegisterDataControl(_detailContent.txtWeb);
        }

        /// <summary>
        /// Loads the full supplier for the selected search result; a null selection changes
        /// nothing.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            if (current == null)
                return;
            ProveedorSearchResult searchResult = current as ProveedorSearchResult;
            RefreshCurrent(searchResult.ProveedorID);
        }

        /// <summary>
        /// Builds the data that OnRefreshCurrentAsync binds. It fetches the supplier's products and
        /// drops any whose catalogue product is marked Eliminado. It then reads the search text,
        /// gets the product-or-bonus list and filters it through ObtieneProductos.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
            if (current == null)
                return;
            var dataAsync = new ProveedorDataAsync();
            var searchResult = current as ProveedorSearchResult;
            var key = new ProveedorRowKey()
            {
                ProveedorID = searchResult.ProveedorID
            };
            List<ProveedorProducto> listProveedorProd = Service.Catalogo.GetProductosByProveedor(key);
            _lista = new List<ProveedorProductoItem>();

            foreach (ProveedorProducto prod in listProveedorProd)
            {
                ProductoRowKey prodKey = new ProductoRowKey();
                prodKey.ProductoID = prod._productoID;
                // Makes one catalogue call for each supplier product, so the cost grows with the
                // number of products.
                var producto = Service.Catalogo.GetProducto(prodKey);
                if (!producto.Eliminado)
                    _lista.Add(new ProveedorProductoItem(prod));
            }

            var nombreProducto = string.Empty;
            // WPF controls can only be read on the thread that owns them. Dispatcher.Invoke runs
            // the read there and waits for it, and any failure leaves nombreProducto empty.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Windows.Threading.DispatcherOperationCallback((param) =>
                {
                    try
                    {
                        nombreProducto = _detailContent.txtSearchNombreProducto.Text;
                    }
                    catch (Exception)
                    {
                        nombreProducto = string.Empty;
                    }
                    return null;
                }), null);

            var listado = Service.Catalogo.SearchProductoOrBonoFotoTarifa(null, string.Empty, nombreProducto, string.Empty, string.Empty, string.Empty, null);
            // The filtered list is also kept in _listadoProductos, next to _lista.
            this._listadoProductos = ObtieneProductos(listado);

            dataAsync.listProveedorProd = _lista;
            dataAsync.listProductos = _listadoProductos;
            // The four history lists are not fetched here; they are passed on as the detail view
            // holds them at this point.
            dataAsync.listaPedidosE = _detailContent.listaPedidosE;
            dataAsync.listaPedidosR = _detailContent.listaPedidosR;
            dataAsync.listaProductosE = _detailContent.listaProductosE;
            dataAsync.listaProductosR = _detailContent.listaProductosR;
            dataResult = dataAsync;
        }

        #region Datasources
        // Datasource para el panel de Productos del Pvoveedor
        List<ProveedorProductoItem> _lista;

        // Datasource para la lista de productos suministrados por el Proveedor
        private List<ProductoOrBonoFotoSearchResult> _listadoProductos;

        // Datasource para el panel de Historico de Pedidos
        internal class ProveedorDataAsync
        {
            /// <summary>
            /// Carries the six lists from OnSearchCurrentChangedAsync to OnRefreshCurrentAsync, one
            /// for each list control in the view.
            /// </summary>
            public List<ProductoOrBonoFotoSearchResult> listProductos;
            public List<ProveedorProductoItem> listProveedorProd;
            public List<PedidoRealizadoHistoryRow> listaPedidosE;
            public List<PedidoRecibidoHistoryRow> listaPedidosR;
            public List<ProductosPedidosHistoryRow> listaProductosE;
            public List<ProductosRecibidosHistoryRow> listaProductosR;
        }
        #endregion

        /// <summary>
        /// Puts loading placeholders over the products and history panels, then loads and binds the
        /// supplier. The panels come back only in OnRefreshCurrentAsync. If the service throws
        /// ArgumentException, _current keeps its previous value. If it returns null, _current
        /// becomes null, but the view keeps its old DataContext.
        /// </summary>
        private void RefreshCurrent(Guid proveedorID)
        {
            _detailContent.panProductos.Visibility = System.Windows.Visibility.Hidden;
            _detailContent.panProductosLoading.Visibility = System.Windows.Visibility.Visible;

            _detailContent.panHistorico.Visibility = System.Windows.Visibility.Hidden;
            _detailContent.panHistoricoLoading.Visibility = System.Windows.Visibility.Visible;

            ProveedorRowKey key = new ProveedorRowKey()
            {
                ProveedorID = proveedorID
            };
            try
            {
                this._current = Service.Compra.GetProveedor(key);
                
                if (_current != null)
                {
                    // Binding the row makes it the source of every registered text box.
                    _detailContent.DataContext = _current;
                    _detailContent.tbiProductos.IsEnabled = true;
                    _detailContent.tbiHistorico.IsEnabled = true;
                    ProveedorRowKey proveedorKey = new ProveedorRowKey();
                    proveedorKey.ProveedorID = _current.ProveedorID;                    
                    _detailContent.CheckResult();
                    _detailContent.btnAddInfo.Visibility = Visibility.Hidden;
                    ((FormBase)this.Content).grdMain.IsEnabled = true;
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Binds the six lists only when data is a ProveedorDataAsync. The panels are made visible
        /// again in every case, so even null data clears the loading placeholders.
        /// </summary>
        protected override void OnRefreshCurrentAsync(object data)
        {
            ProveedorDataAsync dataAsync = data as ProveedorDataAsync;
            if (dataAsync != null)
            {
                _detailContent.lvProductoProveedor.ItemsSource = dataAsync.listProveedorProd;
                _detailContent.lstProducto.ItemsSource = dataAsync.listProductos;
                _detailContent.lvPedRealizados.ItemsSource = dataAsync.listaPedidosE;
                _detailContent.lvPedRecibidos.ItemsSource = dataAsync.listaPedidosR;
                _detailContent.lvProdPedidos.ItemsSource = dataAsync.listaProductosE;
                _detailContent.lvProdRecibidos.ItemsSource = dataAsync.listaProductosR;
            }

            _detailContent.panProductos.Visibility = System.Windows.Visibility.Visible;
            _detailContent.panProductosLoading.Visibility = System.Windows.Visibility.Hidden;

            _detailContent.panHistorico.Visibility = System.Windows.Visibility.Visible;
            _detailContent.panHistoricoLoading.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Inserts _current. On success it takes the new ID from the returned key, caches the row,
        /// enables the product and history tabs and returns true. Both failure branches may offer
        /// to reactivate a deleted supplier with the same name instead.
        /// </summary>
        protected override bool DoInsert()
        {
            ProveedorRowKey key = new ProveedorRowKey();
            bool localizado = false;
            try
            {
                Service.Compra.AddProveedor(_current, out key);
                localizado = true;
            }
            catch (ArgumentException ex)
            {
                // Checks deleted suppliers whose name exactly matches the name box. Only the first
                // match is asked about, because both answers leave the loop.
                foreach (var prov in Service.Compra.GetAllProveedores().Where(prov => prov.Nombre.Equals(_detailContent.txtNombre.Text) && prov.Eliminado))
                {
                    var result = MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionAddProveedorNombre, prov.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // Reactivation sets the eliminado column to 0 for that ID through a
                        // generic column update, then searches again and loads the reactivated
                        // supplier.
                        Service.Common.Update("Proveedor", "eliminado", 0, "proveedorID", prov.ProveedorID);
                        Search();
                        this.RefreshCurrent(prov.ProveedorID);
                        return false;
                    }
                    else
                        break;
                }

                // Reached when there is no deleted namesake or the user answers No: the error text
                // is translated and the name box is marked invalid with the exception.
                base.TranslateErrorMessageOnUpdate(ex);
                localizado = false;
                BindingExpression be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, ex));
            }
            catch (System.Data.DuplicateMainNameConstraintException ex)
            {
                // Si ha insertado y se ha producido una excepcion de duplicidad de nombre,
                // entonces comprobamos si el proveedor que hemos querido insertar, fue anteriormente borrado,
                // enunciandoselo y dejándolo que lo pueda reactivar.
                ProveedorRow prov = null;
                // Looks the name up directly, whether or not that supplier is deleted.
                prov = Service.Compra.GetProveedorByName(_detailContent.txtNombre.Text);
                if (prov != null)
                {
                    BindingExpression be;
                    if (prov.Eliminado)
                    {
                        var result = MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionAddProveedorNombre, prov.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Proveedor", "eliminado", 0, "proveedorID", prov.ProveedorID);
                            Search();
                            this.RefreshCurrent(prov.ProveedorID);
                            // This branch returns true once the old supplier has been reactivated
                            // and loaded, while the ArgumentException branch returns false in the
                            // same case; localizado stays false, so the new row is not cached.
                            return true;
                        }
                        else
                        {
                            // No quiere reactivar el antiguo. Damos opción a editar el nombre.
                            be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                            // The user declined to reactivate, so the name box is marked invalid
                            // and can be edited again.
                            Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, Localization.TextResources.ErrorEditCodigoProducto, null));
                            return false;
                        }
                    }
                    else
                    {
                        be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                        // The name belongs to an active supplier, so reactivation is not offered
                        // and the name box is just marked invalid.
                        Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, Localization.TextResources.ErrorEditCodigoProducto, null));
                        return false;
                    }
                }
                else
                {
                    BindingExpression be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, Localization.TextResources.ErrorEditCodigoProducto, ex));
                }
            }
            // Set only when AddProveedor returns without throwing.
            if (localizado)
            {
                // The ID comes from the key that AddProveedor fills through its out parameter.
                _current.ProveedorID = key.ProveedorID;
                Cache.ProveedorCache.AddProveedorToCache(_current);
                _detailContent.tbiProductos.IsEnabled = true;
                _detailContent.tbiHistorico.IsEnabled = true;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// For the name box, an empty name is refused: a warning is shown, the box is marked
        /// invalid, the stored name is loaded again and false is returned. Any other name is
        /// trimmed before the base save. Other controls go straight to the base save.
        /// </summary>
        protected override bool DoUpdate(Control control)
        {
            if (control == _detailContent.txtNombre)
            {
                if (string.IsNullOrEmpty(_detailContent.txtNombre.Text))
                {
                    MessageBoxPridaBex.Show("El nombre no puede estar vacío", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    BindingExpression be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, @"Debe rellenar el nombre.", new Exception()));
                    ProveedorRowKey prov = new ProveedorRowKey() { ProveedorID = _current.ProveedorID };
                    // Reads the stored row again instead of using _current, so the box shows the
                    // name as it is saved.
                    ProveedorRow row = Service.Compra.GetProveedor(prov);
                    _detailContent.txtNombre.Text = row.Nombre;
                    return false;
                }
                else
                    _detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
            }
            try
            {
                return base.DoUpdate(control);
            }
            catch (System.Data.DuplicateMainNameConstraintException)
            {
                // Si ha editado y se ha producido una excepcion de duplicidad de nombre,
                // entonces comprobamos si el proveedor que hemos querido editar, fue anteriormente borrado,
                // enunciandoselo y dejándolo que lo pueda reactivar.
                ProveedorRow prov = Service.Compra.GetProveedorByName(_detailContent.txtNombre.Text);
                BindingExpression be;
                if (prov != null)
                {
                    if (prov.Eliminado)
                    {
                        var result = MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionEditProveedorNombre, prov.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Proveedor", "eliminado", 0, "proveedorID", prov.ProveedorID);
                            Search();
                            this.RefreshCurrent(prov.ProveedorID);
                            return false;
                        }
                        else
                        {
                            be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                            Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                            return false;
                        }
                    }
                }
                // Reached for an active namesake or when no supplier is found by that name.
                be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                return false;
            }
        }

        /// <summary>
        /// Without a valid licence, the active (non-deleted) suppliers are counted. With one, count
        /// stays 0, so the limit never blocks. For example, with a limit of 10 and 10 active
        /// suppliers, 10 &lt; 10 is false, so the limit message shows and the controller returns to
        /// View.
        /// </summary>
        protected override void OnInitInsert()
        {
            int count = 0;

            if (!Service.Licensing.IsValid())
            {
                count += Service.Compra.GetAllProveedores().Count(p => p.Eliminado == false);
            }
            else
            {
                count = 0;
            }
            if (count < Const.MaxProveedores)
            {
                // Borramos los datos de los grids del panel derecho de Productos- ¡Nuevo proveedor!
                List<ProveedorProductoItem> lista = _detailContent.lvProductoProveedor.ItemsSource as System.Collections.Generic.List<ProveedorProductoItem>;
                if (lista != null)
                    lista.Clear();

                // Deshabilitamos pestañas
                _detailContent.tbiProductos.IsEnabled = false;
                _detailContent.tbiHistorico.IsEnabled = false;
                // The product and history tabs stay disabled until DoInsert succeeds; the first
                // tab is selected.
                _detailContent.tcGeneral.SelectedIndex = 0;
                // A fresh row, explicitly not deleted, becomes the bound record, and focus goes to
                // the CIF box.
                _current = new ProveedorRow();
                _current.Eliminado = false;
                _detailContent.DataContext = _current;
                _detailContent.txtCIF.Focus();
            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.LimiteProveedoresDemo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.ChangeState(EditBaseControllerState.View);
                return;
            }
        }

        protected override void OnInitDelete()
        {
            ProveedorRowKey keyDelete = new ProveedorRowKey();
            // Asks for confirmation using the supplier's name; any answer but Yes returns without
            // changing anything.
            if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionDeleteProveedor, _current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                return;
            keyDelete.ProveedorID = _current.ProveedorID;
            Service.Compra.DeleteProveedor(keyDelete);
            // Invalidates the supplier cache after the delete, and _current is cleared before the
            // base class finishes the delete.
            Cache.ProveedorCache.InvalidateProveedores();
            _current = null;
            base.OnInitDelete();
        }

        /// <summary>
        /// Finds the search result with the current supplier's ID, so it can be found again in a
        /// fresh list. Returns null when no supplier is loaded or it is not in the list.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (null == _current)
                return null;
            return (view as List<ProveedorSearchResult>).FirstOrDefault(item => item.ProveedorID == _current.ProveedorID);
        }

        protected override bool ValidateCurrent(bool notificar)
        {
            // Fails when the name is empty or the base validation fails. The name check
            // dereferences _current, so a row must be loaded.
            if (String.IsNullOrEmpty(_current.Nombre) || !base.ValidateCurrent(notificar))
            {
                // Only an empty name in Add state marks the box and shows a warning; other
                // failures return false without a message here.
                if (State == EditBaseControllerState.Add && String.IsNullOrEmpty(_current.Nombre))
                {
                    BindingExpression be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, @"Debe rellenar el nombre al menos.", new Exception()));
                    MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Validador de telefono Móvil para enviar మ
        /// </summary>
        /// <returns> 0--> El telfefono móvil no es válido
        /// 1-> Sí lo es
        /// </returns>
        private int ValidateTelephone()
        {
            // Returns 1 only for exactly 9 characters starting with "6". For example, "612345678"
            // gives 1, "61234567" gives 0 and "712345678" gives 0. A missing supplier or number
            // counts as empty and gives 0. The other characters are not checked to be digits.
            string mobileTel = string.Empty;
            if (_current != null)
                if (_current.TelefonoMovil != null)
                    mobileTel = _current.TelefonoMovil;

            if (!mobileTel.StartsWith("6") || mobileTel.Length != 9)
                return 0;
            else
                return 1;
        }
        
        private int ValidateEmail()
        {
            string mail = string.Empty;
            if (_current != null)
                if (_current.Email != null)
                    mail = _current.Email;

            if (mail.Length < 6 || !mail.Contains("@") || !mail.Contains("."))
            {
                return 0;

            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Obtiene todos los productos sin los bonos
        /// </summary>
        /// <param name="listado"></param>
        /// <returns></returns>
        public List<ProductoOrBonoFotoSearchResult> ObtieneProductos(List<ProductoOrBonoFotoSearchResult> listado)
        {
           // Keeps the entries whose ProdOrBono is non-zero and drops those where it is 0; the
           // result is a new list, and the input is not changed.
           return listado.Where(p => p.ProdOrBono != 0).ToList();                
        }
    }
}
