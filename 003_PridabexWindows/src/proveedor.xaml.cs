/*
 * Lets the user link products to the current supplier and browse that supplier's purchase history.
 * Products reach the supplier's list by barcode entry, by picking from a name search, or by adding
 * a whole category. The category case runs on a thread-pool thread that hands its UI work back
 * through the dispatcher. Each insert or delete goes through Catalogo, and the list is then
 * reloaded from it. One group of toggle buttons picks a period of 7, 30 or 365/366 days, another
 * picks one of four history views, and CheckResult fetches the chosen view through Compra and
 * shows only that one. The history handlers do nothing unless the controller constructor has run,
 * because _loadComplete stays false otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using static Pridabex.Windows.Service;
using Pridabex.Biz;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Pridabex.Windows;

public partial class Proveedor : UserControl
{
    #region PointA 
    /// <summary>
    /// Supplies Current (the supplier being edited) and ControllerKey (used for history queries);
    /// it is null when the parameterless constructor is used.
    /// </summary>
    private readonly ProveedorController _controller;
    /// <summary>
    /// False while the constructor sets up the toggles, so the Checked handlers fired then return
    /// early; it stays false forever if the controller is null.
    /// </summary>
    private readonly bool _loadComplete;
    /// <summary>
    /// Length of the history window in days, counted back from today; it is set by the period
    /// toggles and starts at 7.
    /// </summary>
    private int _cantDias;
    /// <summary>
    /// Product set loaded once in the constructor and filtered in memory by category; it is not
    /// reloaded afterwards.
    /// </summary>
    private List<ProductoSearchResult> _listaProductos;
    private List<ProductoSearchResult> _listaProductsByCategory;
    /// <summary>
    /// True while a toggle handler is unchecking sibling buttons, so CheckResult calls made in that
    /// span return early and the query runs once at the end.
    /// </summary>
    private bool busy = false;
    /// <summary>
    /// These four lists hold the last result fetched for each history view; only the view that was
    /// checked is refreshed.
    /// </summary>
    public List<PedidoRealizadoHistoryRow> listaPedidosE;
    public List<PedidoRecibidoHistoryRow> listaPedidosR;
    public List<ProductosPedidosHistoryRow> listaProductosE;
    public List<ProductosRecibidosHistoryRow> listaProductosR;

    public Proveedor()
    {
        InitializeComponent();
        SistemaCache.Init(null);
    }

    /// <summary>
    /// Chains to the public constructor first, so the XAML controls exist before handlers are
    /// attached and toggles are set.
    /// </summary>
    internal Proveedor(ProveedorController controller) : this()
    {
        _controller = controller;
        if (_controller != null)
        {
            _loadComplete = false;
            // Called with empty filters; the result is the in-memory set that category selection
            // filters by name.
            _listaProductos = Catalogo.SearchProducto(null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null);

            //EVENTO
            txtSearchCodigoProducto.PreviewKeyDown += this.txtSearchCodigoProducto_PreviewKeyDown;
            txtSearchNombreProducto.TextChanged += TxtSearchNombreProductoTextChanged;
            // Registered on the list view, so Click events from buttons inside its rows bubble up
            // to OnClickEvent.
            this.lvProductoProveedor.AddHandler(Button.ClickEvent,new RoutedEventHandler(OnClickEvent));
            // Setting IsChecked raises the Checked handlers, which return early because
            // _loadComplete is still false; _cantDias is therefore set by hand to match.
            tbtSemana.IsChecked = true;
            _cantDias = 7;
            tbtMes.IsChecked = false;
            tbtAgno.IsChecked = false;

            _loadComplete = true;
        }
    }

    private void txtSearchCodigoProducto_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only the Enter key triggers a lookup; other keys pass through untouched.
        if (e.Key != Key.Return) return;
        var proveedor = _controller.Current.ProveedorID;
        if (this.txtSearchCodigoProducto.Text == string.Empty) return;
        long codigoBarras = 0;
        bool numeroCorrecto = false;
        try
        {
            // Each conversion failure is handled the same way: "12ab" raises FormatException and a
            // 20-digit value raises OverflowException, and both show the numeric warning and clear
            // the box.
            codigoBarras = Convert.ToInt64(this.txtSearchCodigoProducto.Text);
            numeroCorrecto = true;
        }
        catch (FormatException)
        {
            MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.txtSearchCodigoProducto.Text = string.Empty;
        }
        catch (ArgumentException)
        {
            MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.txtSearchCodigoProducto.Text = string.Empty;
        }
        catch (OverflowException)
        {
            MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.txtSearchCodigoProducto.Text = string.Empty;
        }

        // After a failed conversion the warning has already been shown, so the handler only stops
        // here.
        if (!numeroCorrecto) return;
        var key = new ProductoRowKey();
        key.ProductoID = codigoBarras;
        ProductoRow producto = null;
        try
        {
            // Any lookup error is swallowed and leaves producto null, so the user sees the same
            // barcode error as for an unknown product.
            producto = Catalogo.GetProducto(key);
        }
        catch { }
        // Products flagged Eliminado are treated as not found.
        if (producto == null || producto.Eliminado)
        {
            MessageBoxPridaBex.Show(TextResources.ErrorProductoCodBarras, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        else
        {
            // A false result means the product was already linked, and the error text is shown
            // instead of the success text.
            bool exito = this.AddProductoALista(producto.ProductoID);
            string msg = exito ? TextResources.InfoProductoAddProveedor : TextResources.ErrorProductoAddProveedor;
            MessageBoxPridaBex.Show(msg, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            this.txtSearchCodigoProducto.Text = string.Empty;
        }
    }

    private void OnClickEvent(object sender, RoutedEventArgs e)
    {
        // Only clicks whose original source is a Button are handled; other routed clicks in the
        // list are ignored.
        Button btn = e.OriginalSource as Button;
        if (btn == null) return;
        if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteProductoInProveedor, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != MessageBoxResult.Yes) return;
        // The button's Tag must hold the link row's ProveedorProductoID as a boxed int, or this
        // unboxing cast throws.
        int proveedorProductoID = (int)btn.Tag;
        Catalogo.DeleteProveedorProducto(new ProveedorProductoRowKey { ProveedorProductoID = proveedorProductoID });
        this.RefreshProductosInProveedor(_controller.Current.ProveedorID);
    }

    private void TxtSearchNombreProductoTextChanged(object sender, TextChangedEventArgs e)
    {
        // Runs a fresh search on every keystroke, passing the typed text as the name filter;
        // results can be products or photo vouchers.
        this.lstProducto.ItemsSource = Catalogo.SearchProductoOrBonoFoto(null, string.Empty, txtSearchNombreProducto.Text, string.Empty, string.Empty, string.Empty);
    }


    private void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Reacts only when the click landed on a Rectangle in the item template and both a current
        // supplier and a selection exist.
        if (e.OriginalSource.GetType() == typeof(Rectangle) && this._controller.Current != null && this.lstProducto.SelectedItem != null)
        {
            ProductoOrBonoFotoSearchResult prod = this.lstProducto.SelectedItem as ProductoOrBonoFotoSearchResult;
            this.AddProductoALista(prod.ProdOrBonoID);
        }
    }

    /// <summary>
    /// Returns true only when a new link was inserted; when the product is already in the list,
    /// nothing is written.
    /// </summary>
    private bool AddProductoALista(long productoID)
    {
        var producto = new ProveedorProductoRow();
        bool productoYaEntrado = true;
        try
        {
            // Any is evaluated at once, so if the list holds ProveedorProducto items the cast
            // throws here and the catch repeats the check with that type.
            productoYaEntrado = (this.lvProductoProveedor.Items.Cast<ProveedorProductoItem>().Any(linea => linea.ProductoID == productoID));
        }
        catch (Exception)
        {
            // If this cast also fails, the exception leaves the method.
            productoYaEntrado = (this.lvProductoProveedor.Items.Cast<ProveedorProducto>().Any(linea => linea.ProductoID == productoID));
        }

        if (!productoYaEntrado)
        {
            producto.ProductoID = productoID;
            producto.ProveedorID = this._controller.Current.ProveedorID;
            producto.Referencia = string.Empty;
            ProveedorProductoRowKey key;
            Catalogo.AddProveedorProducto(producto, out key);
            this.RefreshProductosInProveedor(_controller.Current.ProveedorID);
            this.txtSearchCodigoProducto.Text = string.Empty;
        }
        // Read by the barcode handler to choose between the success and error messages.
        return !productoYaEntrado;
    }

    private void lstCategoria_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // With ||, a selected category is enough to proceed, whatever element was clicked.
        if (e.OriginalSource.GetType() == typeof(CategoriaRow) || this.lstCategoria.SelectedItem != null)
        {
            CategoriaRow catSelected = this.lstCategoria.SelectedItem as CategoriaRow;
            // Matching is by category name against the cached product set, so products added after
            // construction are not found here.
            _listaProductsByCategory = new List<ProductoSearchResult>(_listaProductos.Where(x => x.Categoria == catSelected?.Nombre));
            if (this._listaProductsByCategory.Count > 0)
            {
                // Packs the list and name into one object, because QueueUserWorkItem passes a
                // single state argument.
                Familias prodFamilias = new Familias
                {
                    ListOrderByCat = this._listaProductsByCategory,
                    CatName = catSelected.Nombre
                };
                if (MessageBoxPridaBex.Show(String.Format("Seguro Desea añadir los {0} Productos de la Familia {1}", prodFamilias.ListOrderByCat.Count, prodFamilias.CatName), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    // The inserts run off the UI thread so the spinner can show;
                    // AddProductosALista uses the dispatcher for every control access.
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate (object addProdFamilia) { this.AddProductosALista(addProdFamilia as Familias); }, prodFamilias);
                }
            }
            else
            {
                MessageBoxPridaBex.Show("la familia " + catSelected.Nombre + " no tiene ningun producto asociado", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }

    /// <summary>
    /// Hides the list and its counters and shows the spinner, then adds every product in the
    /// family that is not linked yet. It refreshes and restores the controls on the UI thread
    /// only after the last insert.
    /// </summary>
    private void AddProductosALista(Familias prodFamilias)
    {
        Guid proveedorID = Guid.Empty;
        List<long> yaEnlazados = null;
        // Invoke blocks this worker until the UI thread has read the supplier ID and the linked
        // product IDs, so the loop below runs on a fixed snapshot.
        Application.Current.Dispatcher.Invoke(() =>
        {
            proveedorID = this._controller.Current.ProveedorID;
            try
            {
                // Same two-type fallback as in AddProductoALista, because the item type depends on
                // what the catalogue returned.
                yaEnlazados = this.lvProductoProveedor.Items.Cast<ProveedorProductoItem>().Select(linea => linea.ProductoID).ToList();
            }
            catch (Exception)
            {
                yaEnlazados = this.lvProductoProveedor.Items.Cast<ProveedorProducto>().Select(linea => linea.ProductoID).ToList();
            }
            this.lvProductoProveedor.Visibility = Visibility.Hidden;
            this.btnListDelete.Visibility = Visibility.Hidden;
            this.btnListDeleteSelection.Visibility = Visibility.Hidden;

            lbNumClientes.Visibility = Visibility.Hidden;
            lbCantidadSelectorTotal.Visibility = Visibility.Hidden;
            lbNumClientesTotal.Visibility = Visibility.Hidden;
            lbCantidadSelector.Visibility = Visibility.Hidden;

            this.LoadingSmall.Visibility = Visibility.Visible;
        });

        // One row object is reused and overwritten for every insert.
        var producto = new ProveedorProductoRow();
        ProveedorProductoRowKey key;
        try
        {
            foreach (ProductoSearchResult item in prodFamilias.ListOrderByCat)
            {
                // Skips products already linked when the snapshot was taken; the lookup is a
                // linear scan of the list.
                if (yaEnlazados.Contains(item.ProductoID)) continue;
                producto.ProductoID = item.ProductoID;
                producto.ProveedorID = proveedorID;
                producto.Referencia = string.Empty;
                Catalogo.AddProveedorProducto(producto, out key);
            }
        }
        catch (Exception)
        {
            // The first failing insert ends the loop, so the products after it are not added; the
            // earlier inserts remain.
            Application.Current.Dispatcher.Invoke(() => MessageBoxPridaBex.Show(TextResources.ErrorProductoAddProveedor, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning));
        }
        // Runs even after a failure, so the list is reloaded and the hidden controls are shown
        // again in every case.
        Application.Current.Dispatcher.Invoke(() =>
        {
            this.RefreshProductosInProveedor(_controller.Current.ProveedorID);
            this.LoadingSmall.Visibility = Visibility.Hidden;
            this.lvProductoProveedor.Visibility = Visibility.Visible;
            this.btnListDelete.Visibility = Visibility.Visible;
            this.btnListDeleteSelection.Visibility = Visibility.Visible;

            lbNumClientes.Visibility = Visibility.Visible;
            lbCantidadSelectorTotal.Visibility = Visibility.Visible;
            lbNumClientesTotal.Visibility = Visibility.Visible;
            lbCantidadSelector.Visibility = Visibility.Visible;

            this.txtSearchCodigoProducto.Text = string.Empty;
        });
    }

    private void RefreshProductosInProveedor(Guid proveedorID)
    {
        var key = new ProveedorRowKey();
        key.ProveedorID = proveedorID;
        // Replaces the whole ItemsSource; the item type returned here decides which cast the other
        // methods succeed with.
        lvProductoProveedor.ItemsSource = Catalogo.GetProductosByProveedor(key);
    }

    private void TbtDiaChecked(object sender, RoutedEventArgs e)
    {
        // Returns early during construction, so the initial IsChecked changes do not query
        // history.
        if (!this._loadComplete) return;
        ToggleButton tbt = (ToggleButton)sender;
        if (tbt != null)
        {
            busy = true;
            switch (tbt.Name)
            {
                case "tbtAgno":
                    {
                        tbtSemana.IsChecked = false;
                        tbtMes.IsChecked = false;
                        // A year-long window reaches back past February of either this year or
                        // last year. In March of a leap year the window includes this year's 29
                        // February and uses 366 days; in January the previous year decides.
                        if (DateTime.Today.Month > 2)
                            _cantDias = DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365;
                        else
                            _cantDias = DateTime.IsLeapYear(DateTime.Today.Year - 1) ? 366 : 365;

                        break;
                    }
                case "tbtSemana": { tbtAgno.IsChecked = false; tbtMes.IsChecked = false; _cantDias = 7; break; }
                case "tbtMes": { tbtAgno.IsChecked = false; tbtSemana.IsChecked = false; _cantDias = 30; break; }
            }
            // Cleared before CheckResult so that the final call is not suppressed.
            busy = false;
            this.CheckResult();
        }
    }

    public void CheckResult()
    {
        // Skips while toggles are being reset or before construction has finished; a null
        // ControllerKey also leaves the views unchanged.
        if (!this._loadComplete || busy) return;

        var key = this._controller.ControllerKey;
        if (key != null)
        {
            // With _cantDias = 7, the range runs from midnight seven days ago up to the current
            // moment.
            var initDate = DateTime.Today.AddDays(-_cantDias);
            // The views are tested in a fixed order and the first checked one wins; the others are
            // hidden so only one list is visible.
            if (tbtHistPedidosRealizados.IsChecked.HasValue && tbtHistPedidosRealizados.IsChecked.Value)
            {
                listaPedidosE = Compra.GetPedidoRealizadoByProveedorYFecha(key, initDate, DateTime.Now);
                lvPedRealizados.ItemsSource = listaPedidosE;

                lvProdPedidos.Visibility = Visibility.Hidden;
                lvProdRecibidos.Visibility = Visibility.Hidden;
                lvPedRealizados.Visibility = Visibility.Visible;
                lvPedRecibidos.Visibility = Visibility.Hidden;
                return;
            }
            if (tbtHistPedidosRecibidos.IsChecked.HasValue && tbtHistPedidosRecibidos.IsChecked.Value)
            {
                listaPedidosR = Compra.GetPedidoRecibidoByProveedorYFecha(key, initDate, DateTime.Now);
                lvPedRecibidos.ItemsSource = listaPedidosR;

                lvProdPedidos.Visibility = Visibility.Hidden;
                lvProdRecibidos.Visibility = Visibility.Hidden;
                lvPedRealizados.Visibility = Visibility.Hidden;
                lvPedRecibidos.Visibility = Visibility.Visible;
                return;
            }
            if (tbtHistProdPedidos.IsChecked.HasValue && tbtHistProdPedidos.IsChecked.Value)
            {
                listaProductosE = Compra.GetProductosPedidosByProveedorYFecha(key, initDate, DateTime.Now);
                lvProdPedidos.ItemsSource = listaProductosE;

                lvProdPedidos.Visibility = Visibility.Visible;
                lvProdRecibidos.Visibility = Visibility.Hidden;
                lvPedRealizados.Visibility = Visibility.Hidden;
                lvPedRecibidos.Visibility = Visibility.Hidden;
                return;
            }
            if (tbtHistProdRecibidos.IsChecked.HasValue && tbtHistProdRecibidos.IsChecked.Value)
            {
                listaProductosR = Compra.GetProductosRecibidosByProveedorYFecha(key, initDate, DateTime.Now);
                lvProdRecibidos.ItemsSource = listaProductosR;

                lvProdPedidos.Visibility = Visibility.Hidden;
                lvProdRecibidos.Visibility = Visibility.Visible;
                lvPedRealizados.Visibility = Visibility.Hidden;
                lvPedRecibidos.Visibility = Visibility.Hidden;
            }
        }
    }

    private void TbtViewHistChecked(object sender, RoutedEventArgs e)
    {
        if (!this._loadComplete) return;
        ToggleButton tbt = (ToggleButton)sender;
        if (tbt != null)
        {
            // Same pattern as the period toggles: the siblings are unchecked under busy, then the
            // results are loaded once.
            busy = true;
            switch (tbt.Name)
            {
                case "tbtHistPedidosRealizados":
                    {
                        tbtHistPedidosRecibidos.IsChecked = false;
                        tbtHistProdPedidos.IsChecked = false;
                        tbtHistProdRecibidos.IsChecked = false;
                        break;
                    }
                case "tbtHistPedidosRecibidos":
                    {
                        tbtHistPedidosRealizados.IsChecked = false;
                        tbtHistProdPedidos.IsChecked = false;
                        tbtHistProdRecibidos.IsChecked = false;
                        break;
                    }
                case "tbtHistProdPedidos":
                    {
                        tbtHistPedidosRecibidos.IsChecked = false;
                        tbtHistPedidosRealizados.IsChecked = false;
                        tbtHistProdRecibidos.IsChecked = false;
                        break;
                    }
                case "tbtHistProdRecibidos":
                    {
                        tbtHistPedidosRecibidos.IsChecked = false;
                        tbtHistPedidosRealizados.IsChecked = false;
                        tbtHistProdPedidos.IsChecked = false;
                        break;
                    }
            }
            busy = false;
            this.CheckResult();
        }
    }

    private void btnListDelete_Click(object sender, RoutedEventArgs e)
    {
        // Does nothing on an empty list, so no confirmation is asked.
        if (lvProductoProveedor.Items.Count > 0)
        {
            if (MessageBoxPridaBex.Show("Seguro Desea Borrar Todos los Productos de la lista", "Pridabex",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // Removes every product link of the current supplier in one call, then reloads the
                // list.
                Catalogo.DeleteProveedorProductoByProveedor(new ProveedorRowKey
                {
                    ProveedorID = this._controller.Current.ProveedorID
                });
                RefreshProductosInProveedor(_controller.Current.ProveedorID);
            }
        }
    }

    private void btnListDeleteSelection_Click(object sender, RoutedEventArgs e)
    {
        if (lvProductoProveedor.SelectedItems.Count > 0)
        {
            if (MessageBoxPridaBex.Show("¿Desea eleminar realmete el producto seleccionado?", "Pridabex",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // Each selected link is deleted by its own call; a failure part-way leaves the
                // earlier deletions in place.
                foreach (var item in lvProductoProveedor.SelectedItems)
                {
                    int proveedorProdID = -1;
                    // Items are one of the two list types; any other type makes the cast in the
                    // else branch throw.
                    if (item is ProveedorProductoItem)
                        proveedorProdID = ((ProveedorProductoItem)item).ProveedorProductoID;
                    else
                        proveedorProdID = ((ProveedorProducto)item).ProveedorProductoID;

                    // IDs of zero or below are skipped, so -1 is never sent for deletion.
                    if (proveedorProdID > 0)
                    {
                        Catalogo.DeleteProveedorProducto(new ProveedorProductoRowKey
                        {
                            ProveedorProductoID = proveedorProdID
                        });
                    }
                }
                // Reloaded once after all deletions instead of after each one.
                RefreshProductosInProveedor(_controller.Current.ProveedorID);
            }
        }
    }

    #endregion PointA

    /// <summary>
    /// Carries a category's products and name from the UI thread to the worker thread that adds
    /// them.
    /// </summary>
    private class Familias
    {
        public List<ProductoSearchResult> ListOrderByCat { get; set; }
        public string CatName { get; set; }
    }
}
