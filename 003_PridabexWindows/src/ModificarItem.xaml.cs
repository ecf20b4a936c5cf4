using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for ModificarItem.xaml
    /// </summary>
    public partial class ModificarItem : Window
    {
        /// <summary>
        /// Representa la lista de items obtenida desde la operación
        /// de selección y/o desde el evento Click sobre una fila del grid
        /// </summary>
        List<GenericItem> _items;

        /// <summary>
        /// Representa el tipo de elemento del catálogo sobre el que se trabaja.
        /// </summary>
        private readonly ItemType _item;

        /// <summary>
        /// Indica si la operación activa es la modificación del precio (true) o el redondeo (false).
        /// </summary>
        private bool _modPrecio = true;

        /// <summary>
        /// Representa la unidad de medida, si el incremento es en porcentaje (true) o en cantidad fija (false)...
        /// </summary>
        private bool _isPercentType = true;

        /// <summary>
        /// Representa la posibilidad de recalcular las tarifas en caso de modificar el PVP. Por defecto siempre se recalculan.
        /// </summary>
        private bool _recalcularTarifas = true;

        /// <summary>
        /// Representa el modo de redondeo para el precio.
        /// </summary>
        private ModoRedondeo _modoRedondeo;

        /// <summary>
        /// Representa el multiplo para redondear el precio.
        /// </summary>
        private Multiplo _multiplo;

        /// <summary>
        /// Valor sobre el que recae el cambio: o en proporción al actual o representando el valor del incremento...
        /// </summary>
        private decimal _value;

        /// <summary>
        /// Backgroundworker
        /// </summary>
        BackgroundWorker _workerModificar;

        /// <summary>
        /// Backgroundworker
        /// </summary>
        BackgroundWorker _workerSearch;

        /// <summary>
        /// Set when a filter changes while a search is running, so another search follows it.
        /// </summary>
        bool _searchPending;


        // Propiedades de los criterios de búsqueda
        #region Criterios de Busqueda

        /// <summary>
        /// Representa la propiedad de seleccionar todos los productos.
        /// </summary>
        bool _iscbSelectAllChecked = false;

        /// <summary>
        /// If the action was fired using property selectAll.
        /// </summary>
        bool _check = true;

        /// <summary>
        /// CodigoItem.
        /// </summary>
        long _codigoItem;

        /// <summary>
        /// NombreItem.
        /// </summary>
        string _nombreItem;

        /// <summary>
        /// DepartamentoItem.
        /// </summary>
        string _departamentoItem;

        /// <summary>
        /// FamiliaItem.
        /// </summary>
        string _familiaItem;

        /// <summary>
        /// SubfamiliaItem.
        /// </summary>
        string _subfamiliaItem;
        #endregion

        /// <summary>
        /// Constructor...
        /// </summary>
        /// <param name="item"></param>
        public ModificarItem(ItemType item, long codigo, string nombre, string departamento, string familia, string subfamilia)
        {
            // The catalogue kind is fixed for the window's lifetime; it selects which search the
            // search worker runs and which table ModificarPrecio and RedondearPrecio update.
            _item = item;

            // The incoming filters seed the search criteria that every later search reads;
            // RefreshSearchControls copies them into the filter controls so the user sees what the
            // first search used.
            _codigoItem = codigo;
            _nombreItem = nombre;
            _departamentoItem = departamento;
            _familiaItem = familia;
            _subfamiliaItem = subfamilia;

            // Both workers are built before InitializeComponent because the control handlers below
            // start searches through _workerSearch, so it has to exist before any control event
            // can reach them.
            InitBackGroundWorkerModificar();
            InitBackGroundWorkerSearch();

            InitializeComponent();

            // Fills the filter controls from the seeded values; a department that matches no combo
            // entry leaves the combo selection as it was.
            RefreshSearchControls();

            // RunWorkerAsync throws on a worker that is already busy, so every start in this class
            // is guarded by IsBusy; here it starts the first search with the constructor's
            // filters.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            
            // Si nos salimos sin cerrar esperando un resultado de búsqueda
            // Entonces no deberemos realizar ningún cálculo...
            if (_items == null)
                try
                {
                    // _items is only assigned on the search worker's thread, so right after
                    // RunWorkerAsync it is normally still null; this assignment is attempted while
                    // the window is not yet shown, and any exception it raises is swallowed.
                    DialogResult = false;
                }
                catch (Exception) { }

            // Creamos un controlador para el evento Click que procede de los elementos que tienen
            // tipografía hipervínculo
            lstResultado.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnClickEvent));
        }

        /// <summary>
        /// Lanza el BackGroundWorker para modificar precios.
        /// </summary>
        private void InitBackGroundWorkerModificar()
        {
            // Progress reporting feeds WorkerModificarProgressChanged; with cancellation support
            // enabled, RunWorkerCompleted can see e.Cancelled, which the completion handler labels
            // as cancelled.
            _workerModificar = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // DoWork writes prices off the UI thread, while ProgressChanged and RunWorkerCompleted
            // run back on the thread that started the worker, which is why only those two touch
            // the progress controls directly.
            _workerModificar.DoWork += WorkerModificarDoWork;
            _workerModificar.ProgressChanged += WorkerModificarProgressChanged;
            _workerModificar.RunWorkerCompleted += WorkerModificarRunWorkerCompleted;
        }

        /// <summary>
        /// Applies the active operation to every ticked row, one row at a time, reporting progress
        /// after each; rows with Checked false are skipped and not counted.
        /// </summary>
        void WorkerModificarDoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a pool thread, so the tariff choice is hidden through the dispatcher;
            // BeginInvoke only queues the change, so it may appear after the first rows are
            // already written. The two Aceptar handlers show it again.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(delegate
                {
                    // Ocultamos la opción de recalcular tarifas
                    lbTarifa.Visibility = System.Windows.Visibility.Hidden;
                    rbSI.Visibility = System.Windows.Visibility.Hidden;
                    rbNO.Visibility = System.Windows.Visibility.Hidden;
                    return null;
                }), null);

            var cont = 1;

            var common = new CommonService();

            // Counting ticked rows up front gives the denominator for the percentage. The division
            // only runs inside the Checked branch, so when no row is ticked nItem is 0 but nothing
            // is divided or reported.
            var nItem = _items.Count(item => item.Checked);

            foreach (var item in _items)
            {
                if (item.Checked)
                {
                    // _modPrecio is read for every row; the start handlers disable both tabs
                    // before the run, so the operation chosen when the batch began stays the same
                    // for all rows.
                    if (_modPrecio)
                        ModificarPrecio(item);
                    else
                        RedondearPrecio(item);

                    // Integer percentage of ticked rows done: with 3 ticked rows it reports 33, 66
                    // and 100, because (1*100)/3 truncates to 33 and (2*100)/3 to 66.
                    _workerModificar.ReportProgress((cont * 100) / nItem);
                    cont++;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread; _modPrecio picks which tab's progress bar and label receive the
        /// value, matching the tab that started the batch.
        /// </summary>
        void WorkerModificarProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_modPrecio)
            {
                progress.Value = e.ProgressPercentage;
                lbcompletado.Content = e.ProgressPercentage.ToString() + " % Completado";
            }
            else
            {
                progressR.Value = e.ProgressPercentage;
                lbcompletadoR.Content = e.ProgressPercentage.ToString() + " % Completado";
            }
        }

        /// <summary>
        /// Keeps the label text from the last progress report and appends a cancel or error note;
        /// on success nothing is added, so a run over ticked rows ends on 100 % Completado. An
        /// exception thrown by ModificarPrecio or RedondearPrecio in DoWork arrives here as e.Error
        /// and stops the remaining rows.
        /// </summary>
        void WorkerModificarRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The Aceptar button that restores the controls is shown however the run ended.
            if (e.Cancelled)
            {
                //The user canceled the operation
                if (_modPrecio)
                    lbcompletado.Content += " - Cancelado";
                else
                    lbcompletadoR.Content += " - Cancelado";
            }
            else if (e.Error != null)
            {
                //There was an error during the operation
                if (_modPrecio)
                    lbcompletado.Content += " - Ha ocurrido un Error";
                else
                    lbcompletadoR.Content += " - Ha ocurrido un Error";
            }

            // Showing the tab's Aceptar button is the only way back: its handler re-enables the
            // list, tabs and search group that the start handler disabled, and reruns the search.
            if(_modPrecio)
                btnAceptarModPrecio.Visibility = System.Windows.Visibility.Visible;
            else
                btnAceptarRedondeo.Visibility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// Backgroundworker para realizar una búsqueda...
        /// </summary>
        private void InitBackGroundWorkerSearch()
        {
            // This worker reports no progress; its DoWork rebuilds _items and its
            // RunWorkerCompleted binds the result to the grid.
            _workerSearch = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _workerSearch.DoWork += WorkerSearchDoWork;
            _workerSearch.RunWorkerCompleted += WorkerSearchRunWorkerCompleted;
        }

        /// <summary>
        /// Rebuilds _items from the catalogue for the current filters, attaching up to four tariff
        /// prices to each row; the list is bound to the grid only later, in
        /// WorkerSearchRunWorkerCompleted.
        /// </summary>
        void WorkerSearchDoWork(object sender, DoWorkEventArgs e)
        {
            // Queued to the UI thread: shows the loading indicator and binds an empty list so the
            // grid is cleared while the search runs.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(delegate
                {
                    Loading.Visibility = Visibility.Visible;
                    List<GenericItem> temp = new List<GenericItem>();
                    lstResultado.ItemsSource = temp;
                    return null;
                }), null);

            // One key object is reused for every tariff lookup; only its ItemID changes from row
            // to row.
            var itemTarifaRow = new ItemRowKey();

            // Antes, mantenemos elementos seleccionados...
            var itemsSeleccionados = new List<GenericItem>();
            // The previous result holds the user's ticks so they can be reapplied by Codigo; on
            // the first search _items is null and nothing carries over.
            if (_items != null)
                itemsSeleccionados = _items;

            // Limpiamos los elementos...
            this._items = new List<GenericItem>();

            // The branches differ only in the search call and the ID property copied into ItemID;
            // row building, tick restoring and tariff mapping follow the same steps in all three.
            switch (_item)
            {
                // SERVICIOS
                case ItemType.Servicios:
                    {
                        _items = new List<GenericItem>();
                        // The code and the four text filters come from the search fields, with
                        // _codigoItem 0 when the code box is empty; the trailing null arguments
                        // are passed as they are.
                        var resultado = Service.Catalogo.SearchServicio(
                            _codigoItem, _nombreItem,
                            _departamentoItem, _familiaItem, _subfamiliaItem,
                            null, null
                            );

                        foreach (var servicio in resultado)
                        {
                            // New rows start with _check, the select-all state; while select-all
                            // is active this is the final tick for every row.
                            var item = new GenericItem
                            {
                                Checked = _check,
                                Codigo = servicio.Codigo,
                                ItemID = servicio.ServicioID,
                                Nombre = servicio.Nombre,
                                Departamento = servicio.Departamento,
                                Categoria = servicio.Categoria,
                                Clase = servicio.Clase,
                                Pvp = servicio.Pvp
                            };
                            //Seleccionamos...
                            if (!_iscbSelectAllChecked)
                                foreach (var tempItem in itemsSeleccionados.Where(tempItem => tempItem.Codigo.Equals(item.Codigo)))
                                    item.Checked = tempItem.Checked;

                            // When select-all is not driving the state, a row whose Codigo was in
                            // the previous result takes that tick; if several old rows share the
                            // Codigo the last one wins, and rows new to the result keep _check.
                            _items.Add(item);
                            itemTarifaRow.ItemID = servicio.ServicioID;
                            // Tariff prices for this item; only TarifaID 1 to 4 are kept, each in
                            // its numbered slot together with its row, and any other ID is
                            // ignored. A slot with no matching tariff stays null, which later
                            // makes the Tarifa > 0 checks false.
                            var prices = Service.Catalogo.GetTarifasByItem(itemTarifaRow);

                            foreach (var price in prices)
                                switch (price.TarifaID)
                                {
                                    case 1:
                                        item.Tarifa1 = price.Pvp;
                                        item.ItemTarifaRow1 = price;
                                        break;
                                    case 2:
                                        item.Tarifa2 = price.Pvp;
                                        item.ItemTarifaRow2 = price;
                                        break;
                                    case 3:
                                        item.Tarifa3 = price.Pvp;
                                        item.ItemTarifaRow3 = price;
                                        break;
                                    case 4:
                                        item.Tarifa4 = price.Pvp;
                                        item.ItemTarifaRow4 = price;
                                        break;
                                }
                        }
                    }
                    break;

                //PRODUCTOS
                case ItemType.Productos:
                    {
                        _items = new List<GenericItem>();
                        // The product search takes one more argument after the code and a third
                        // trailing null; both are passed as null here.
                        var resultado = Service.Catalogo.SearchProducto(
                            _codigoItem, null, _nombreItem,
                            _departamentoItem, _familiaItem, _subfamiliaItem,
                            null, null, null);

                        // Tick restoring here uses an explicit comparison loop; it has the same
                        // effect as the Where filter in the other two branches.
                        foreach (var producto in resultado)
                        {
                            var item = new GenericItem
                            {
                                Checked = _check,
                                Codigo = producto.Codigo,
                                ItemID = producto.ProductoID,
                                Nombre = producto.Nombre,
                                Departamento = producto.Departamento,
                                Categoria = producto.Categoria,
                                Clase = producto.Clase,
                                Pvp = producto.Pvp
                            };
                            //Seleccionamos...
                            if (!_iscbSelectAllChecked)
                                foreach (var tempItem in itemsSeleccionados)
                                    if (tempItem.Codigo.Equals(item.Codigo))
                                        item.Checked = tempItem.Checked;

                            _items.Add(item);
                            itemTarifaRow.ItemID = producto.ProductoID;
                            var prices = Service.Catalogo.GetTarifasByItem(itemTarifaRow);

                            foreach (var price in prices)
                                switch (price.TarifaID)
                                {
                                    case 1:
                                        item.Tarifa1 = price.Pvp;
                                        item.ItemTarifaRow1 = price;
                                        break;
                                    case 2:
                                        item.Tarifa2 = price.Pvp;
                                        item.ItemTarifaRow2 = price;
                                        break;
                                    case 3:
                                        item.Tarifa3 = price.Pvp;
                                        item.ItemTarifaRow3 = price;
                                        break;
                                    case 4:
                                        item.Tarifa4 = price.Pvp;
                                        item.ItemTarifaRow4 = price;
                                        break;
                                }
                        }
                    }
                    break;

                //BONOS
                case ItemType.Bonos:
                    {
                        _items = new List<GenericItem>();
                        // Same flow as the service branch, with BonoID as the key that is later
                        // written against the bonoID column.
                        var resultado = Service.Catalogo.SearchBono(
                            _codigoItem, _nombreItem,
                            _departamentoItem, _familiaItem, _subfamiliaItem,
                            null, null);

                        foreach (var bono in resultado)
                        {
                            var item = new GenericItem
                            {
                                Checked = _check,
                                Codigo = bono.Codigo,
                                ItemID = bono.BonoID,
                                Nombre = bono.Nombre,
                                Departamento = bono.Departamento,
                                Categoria = bono.Categoria,
                                Clase = bono.Clase,
                                Pvp = bono.Pvp
                            };
                            //Seleccionamos...
                            if (!_iscbSelectAllChecked)
                                foreach (var tempItem in itemsSeleccionados.Where(tempItem => tempItem.Codigo.Equals(item.Codigo)))
                                    item.Checked = tempItem.Checked;

                            _items.Add(item);
                            itemTarifaRow.ItemID = bono.BonoID;
                            var prices = Service.Catalogo.GetTarifasByItem(itemTarifaRow);

                            foreach (var price in prices)
                                switch (price.TarifaID)
                                {
                                    case 1:
                                        item.Tarifa1 = price.Pvp;
                                        item.ItemTarifaRow1 = price;
                                        break;
                                    case 2:
                                        item.Tarifa2 = price.Pvp;
                                        item.ItemTarifaRow2 = price;
                                        break;
                                    case 3:
                                        item.Tarifa3 = price.Pvp;
                                        item.ItemTarifaRow3 = price;
                                        break;
                                    case 4:
                                        item.Tarifa4 = price.Pvp;
                                        item.ItemTarifaRow4 = price;
                                        break;
                                }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI thread. Only a clean run binds _items and refreshes the ticked count; an
        /// error shows its message and leaves the grid with the empty list bound at the start of
        /// DoWork.
        /// </summary>
        void WorkerSearchRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Loading.Visibility = Visibility.Hidden;

            if (!e.Cancelled && e.Error == null)
            {
                lstResultado.ItemsSource = _items;

                // Refrescamos la información de selección...
                RefreshInfo();
            }
            else if (e.Error != null)
                MessageBoxPridaBex.Show(e.Error.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

            // A filter changed while the worker was busy; clearing the flag before restarting lets
            // one further change during the new run queue one more search. The rerun reads the
            // filter fields afresh, so it uses the latest values.
            if (_searchPending)
            {
                _searchPending = false;
                _workerSearch.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Closes the dialog with a true result; price changes were already written by the worker
        /// or by row actions, so this commits nothing by itself.
        /// </summary>
        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Any sender other than rbSI turns recalculation off; the flag is read per row inside
        /// ModificarPrecio and RedondearPrecio.
        /// </summary>
        private void rb_Click(object sender, RoutedEventArgs e)
        {
            if (sender == rbSI)
                _recalcularTarifas = true;
            else
                _recalcularTarifas = false;
        }

        /// <summary>
        /// Refresca el criterio de tipo de modificación del precio.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rb_TipoModificacion(object sender, RoutedEventArgs e)
        {
            // Only the input matching the chosen mode is enabled, and _isPercentType tells every
            // later read of _value which box to use and how ModificarPrecio applies it.
            if (sender == rbPorcentaje)
            {
                txtCantidadFija.IsEnabled = false;
                txtIncremento.IsEnabled = true;
                _isPercentType = true;
            }
            else
            {
                txtCantidadFija.IsEnabled = true;
                txtIncremento.IsEnabled = false;
                _isPercentType = false;
            }
        }

        /// <summary>
        /// Counts ticked rows into lbInfoCant, which both batch buttons read back to decide whether
        /// anything is selected.
        /// </summary>
        private void RefreshInfo()
        {
            try
            {
                int num = (from gi in _items where gi.Checked == true select gi).Count();

                lbInfoCant.Content = num;

                // With no rows the select-all box is disabled and unticked; any exception in this
                // method is swallowed, leaving the controls as they were.
                if (lstResultado.Items.Count > 0)
                    cbSelectAll.IsEnabled = true;
                else
                {
                    cbSelectAll.IsEnabled = false;
                    cbSelectAll.IsChecked = false;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Modifica los precios de los productos seleccionados por la cantidad establecida. (El pvp varía tanto de manera absoluta como de manera porcentual).
        /// </summary>
        /// <param name="item"></param>
        public void ModificarPrecio(GenericItem item)
        {
            // Computes the new price from the row's loaded values rather than rereading the
            // database, and writes it through CommonService.Update by table, column, new value,
            // key column and key value.
            var common = new CommonService();
            double pvp = 0;

            var table = string.Empty;
            var key = string.Empty;

            // The item kind picks the table and its key column; an ItemType outside these three
            // leaves both empty.
            switch (_item)
            {
                case ItemType.Servicios:
                    table = "Servicio";
                    key = "servicioID";
                    break;
                case ItemType.Productos:
                    table = "Producto";
                    key = "productoID";
                    break;
                case ItemType.Bonos:
                    table = "Bono";
                    key = "bonoID";
                    break;
            }

            // Percent mode scales by _value percent: Pvp 20 with _value 10 gives 20 + 10 * 20 *
            // 0.01 = 22. Fixed mode adds _value: Pvp 20 with _value 1.5 gives 21.5. A negative
            // _value, which btnModPrecio_Click accepts, lowers the price.
            if (_isPercentType)
                pvp = (double)item.Pvp + ((double)_value * (double)item.Pvp) * 0.01;
            else
                pvp = (double)item.Pvp + (double)_value;

            // Math.Round to two decimals uses its default midpoint handling, which rounds halves
            // to the even digit.
            common.Update(table, "pvp", Math.Round(pvp, 2), key, item.ItemID);

            // 14/02/2013 | Recalculamos las tarifas sólo si son mayores a 0...
            if (_recalcularTarifas)
            {
                // Tarifa1 is nullable and a null compares false with > 0, so missing and zero
                // tariffs are left untouched; a positive value means ItemTarifaRow1 was set in the
                // same switch case. Each tariff is changed from its own price, not from Pvp.
                if (item.Tarifa1 > 0)
                {
                    if (_isPercentType)
                        pvp = (double)item.Tarifa1.Value + ((double)_value * (double)item.Tarifa1.Value) * 0.01;
                    else
                        pvp = (double)(item.Tarifa1.Value + _value);

                    common.Update("ItemTarifa", "pvp", Math.Round(pvp, 2), "itemTarifaID", item.ItemTarifaRow1.ItemTarifaID);
                }

                if (item.Tarifa2 > 0)
                {
                    if (_isPercentType)
                        pvp = (double)item.Tarifa2.Value + ((double)_value * (double)item.Tarifa2.Value) * 0.01;
                    else
                        pvp = (double)(item.Tarifa2.Value + _value);

                    common.Update("ItemTarifa", "pvp", Math.Round(pvp, 2), "itemTarifaID", item.ItemTarifaRow2.ItemTarifaID);
                }

                if (item.Tarifa3 > 0)
                {
                    if (_isPercentType)
                        pvp = (double)item.Tarifa3.Value + ((double)_value * (double)item.Tarifa3.Value) * 0.01;
                    else
                        pvp = (double)(item.Tarifa3.Value + _value);

                    common.Update("ItemTarifa", "pvp", Math.Round(pvp, 2), "itemTarifaID", item.ItemTarifaRow3.ItemTarifaID);
                }

                if (item.Tarifa4 > 0)
                {
                    if (_isPercentType)
                        pvp = (double)item.Tarifa4.Value + ((double)_value * (double)item.Tarifa4.Value) * 0.01;
                    else
                        pvp = (double)(item.Tarifa4.Value + _value);

                    common.Update("ItemTarifa", "pvp", Math.Round(pvp, 2), "itemTarifaID", item.ItemTarifaRow4.ItemTarifaID);
                }
            }
        }

        /// <summary>
        /// Redondea el precio del producto pvp por el método y moneda seleccionados.
        /// </summary>
        /// <param name="item"></param>
        public void RedondearPrecio(GenericItem item)
        {
            // Same write path as ModificarPrecio, but each price goes through CalculaRedondeoPVP
            // and _value plays no part.
            var common = new CommonService();

            var table = string.Empty;
            var key = string.Empty;

            switch (_item)
            {
                case ItemType.Servicios:
                    table = "Servicio";
                    key = "servicioID";
                    break;
                case ItemType.Productos:
                    table = "Producto";
                    key = "productoID";
                    break;
                case ItemType.Bonos:
                    table = "Bono";
                    key = "bonoID";
                    break;
            }

            // The Math.Round here is a second two-decimal step on a value CalculaRedondeoPVP
            // already returns rounded to two decimals.
            common.Update(table, "pvp", Math.Round(CalculaRedondeoPVP(item.Pvp), 2), key, item.ItemID);

            // 14/02/2013 | Recalculamos las tarifas sólo si son mayores a 0...
            if (_recalcularTarifas)
            {
                // Positive tariffs are rounded one by one with the same multiple and mode as the
                // main price; missing or zero tariffs are skipped.
                if (item.Tarifa1 > 0)
                    common.Update("ItemTarifa", "pvp", Math.Round(CalculaRedondeoPVP(item.Tarifa1.Value), 2), "itemTarifaID", item.ItemTarifaRow1.ItemTarifaID);

                if (item.Tarifa2 > 0)
                    common.Update("ItemTarifa", "pvp", Math.Round(CalculaRedondeoPVP(item.Tarifa2.Value), 2), "itemTarifaID", item.ItemTarifaRow2.ItemTarifaID);

                if (item.Tarifa3 > 0)
                    common.Update("ItemTarifa", "pvp", Math.Round(CalculaRedondeoPVP(item.Tarifa3.Value), 2), "itemTarifaID", item.ItemTarifaRow3.ItemTarifaID);

                if (item.Tarifa4 > 0)
                    common.Update("ItemTarifa", "pvp", Math.Round(CalculaRedondeoPVP(item.Tarifa4.Value), 2), "itemTarifaID", item.ItemTarifaRow4.ItemTarifaID);
            }
        }

        /// <summary>
        /// Calcula el realondeo del precio para un producto en concreto.
        /// </summary>
        /// <param name="pvp"></param>
        /// <returns></returns>
        private decimal CalculaRedondeoPVP(decimal pvp)
        {
            // Works in double: the price is split into a whole part and a fraction at a scale set
            // by the multiple, the mode decides whether to step up, and the result is scaled back.
            double decPvp = Convert.ToDouble(pvp);// Obtenemos el PVP.
            // Se le asigna a intVendido el entero de decVendido
            double intPvp = Math.Truncate(decPvp);

            // Se le asigna a decVendido la resta del PVP menos su parte entera
            double intPvpDec = decPvp - intPvp;

            // _multiplo and _modoRedondeo come from the combo boxes; an unset _multiplo (0)
            // matches no case, so the price only passes through the final two-decimal round.
            switch (_multiplo)
            {
                // Redondeo a multiplo de 0.10 euros.
                case Multiplo.Multiplo_0_10:
                    // Se multiplica decVendido por 10 para controlar los números comprendidos entre 0.10 y 0.99
                    intPvp = Math.Truncate(decPvp * 10);
                    // At scale 10 the whole part counts tenths: 12.34 becomes 123.4, whole part
                    // 123, fraction about 0.4.
                    intPvpDec = (decPvp * 10) - intPvp;

                    // Automatico steps up from a fraction of 0.5, so 12.34 gives 12.3 and 12.37
                    // gives 12.4; Alza steps up on any fraction, so 12.34 gives 12.4. Baja has no
                    // case here, so the truncated value stands and 12.37 gives 12.3.
                    switch (_modoRedondeo)
                    {
                        case ModoRedondeo.Automatico:
                            if (intPvpDec >= 0.50)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Alza:
                            if (intPvpDec > 0)
                                intPvp += 1;
                            break;
                    }

                    // Se divide intVendido entre 10 para volver a orden y se le asigna a dec
                    decPvp = intPvp / 10;
                    break;

                // Redondeo a multiplo de 0.50 euros.
                case Multiplo.Multiplo_0_50:
                    // Se le asigna a intVendido el entero de decVendido
                    intPvp = Math.Truncate(decPvp);

                    // Se le asigna a decVendido la resta del PVP menos su parte entera
                    intPvpDec = decPvp - intPvp;

                    // Whole euros with half-euro steps: Automatico sends 7.30 to 7.5 and 7.80 to
                    // 8, leaving 7.10 at 7; Alza sends 7.10 to 7.5 and 7.60 to 8; Baja sends 7.60
                    // to 7.5 and 7.30 to 7. A zero fraction keeps the whole number in every mode.
                    switch (_modoRedondeo)
                    {
                        case ModoRedondeo.Automatico:
                            if (intPvpDec >= 0.25 && intPvpDec < 0.75)
                                intPvp += 0.5;
                            else if (intPvpDec >= 0.75 && intPvpDec < 1)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Alza:
                            if (intPvpDec > 0.00 && intPvpDec <= 0.50)
                                intPvp += 0.5;
                            else if (intPvpDec > 0.50 && intPvpDec < 1)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Baja:
                            if (intPvpDec > 0.50 && intPvpDec < 1)
                                intPvp += 0.5;
                            break;
                    }

                    decPvp = intPvp;
                    break;

                // Redondeo a multiplo de 1.00 euros.
                case Multiplo.Multiplo_1_00:
                    intPvp = Math.Truncate(decPvp);
                    intPvpDec = decPvp - intPvp;

                    // Automatico rounds half up, 12.5 giving 13 and 12.4 giving 12; Alza moves any
                    // fraction to the next euro, 12.01 giving 13; Baja has no case and keeps the
                    // truncated 12.
                    switch (_modoRedondeo)
                    {
                        case ModoRedondeo.Automatico:
                            if (intPvpDec >= 0.50)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Alza:
                            if (intPvpDec > 0)
                                intPvp += 1;
                            break;
                    }

                    decPvp = intPvp;
                    break;

                // Redondeo a multiplo de 5.00 euros.
                case Multiplo.Multiplo_5_00:
                    // Works at a scale of one tenth, so a half step there is 5 euros: 23 becomes
                    // 2.3, whole part 2, fraction about 0.3, and Automatico gives 2.5, that is 25;
                    // 28 gives 30 and 21 gives 20. Alza sends 21 to 25; Baja sends 28 to 25 and 23
                    // to 20.
                    intPvp = Math.Truncate(decPvp / 10);
                    intPvpDec = (decPvp / 10) - intPvp;

                    switch (_modoRedondeo)
                    {
                        case ModoRedondeo.Automatico:
                            if (intPvpDec >= 0.25 && intPvpDec < 0.75)
                                intPvp += 0.5;
                            else if (intPvpDec >= 0.75 && intPvpDec < 1)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Alza:
                            if (intPvpDec > 0.00 && intPvpDec <= 0.50)
                                intPvp += 0.5;
                            else if (intPvpDec > 0.50 && intPvpDec < 1)
                                intPvp += 1;
                            break;
                        case ModoRedondeo.Baja:
                            if (intPvpDec > 0.50 && intPvpDec < 1)
                                intPvp += 0.5;
                            break;
                    }

                    decPvp = intPvp * 10;
                    break;
            }

            // The double result goes back to decimal and is rounded to two places, which trims
            // residue left by the double arithmetic such as the scale-10 steps.
            return Decimal.Round(Convert.ToDecimal(decPvp), 2);
        }

        /// <summary>
        /// Unticking any row clears the select-all box and its flag, so the next search restores
        /// ticks row by row from _items instead of applying _check to all of them.
        /// </summary>
        private void OnUncheckItem(object sender, RoutedEventArgs e)
        {
            cbSelectAll.IsChecked = false;
            _iscbSelectAllChecked = false;

            int num = (from gi in _items where gi.Checked == true select gi).Count();

            lbInfoCant.Content = num;
        }

        private void OnCheckItem(object sender, RoutedEventArgs e)
        {
            // The select-all box is ticked again only when every row in the grid is ticked;
            // ticking it here does not set _iscbSelectAllChecked.
            int num = (from gi in _items where gi.Checked == true select gi).Count();

            if (num.Equals(lstResultado.Items.Count))
                cbSelectAll.IsChecked = true;

            lbInfoCant.Content = num;
        }

        private void OnSelectAllChanged(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Toggling select-all makes the next search give every row the box's state, and a null
        /// IsChecked counts as unticked. The rows are rebuilt by a fresh search rather than edited
        /// in place, and if a search is already running no rerun is queued here.
        /// </summary>
        private void SelectAll()
        {
            _iscbSelectAllChecked = true;

            if (cbSelectAll.IsChecked.HasValue)
                _check = cbSelectAll.IsChecked.Value;
            else
                _check = false;

            cbSelectAll.IsChecked = _check;

            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
        }

        /// <summary>
        /// Handles Click events bubbling up from the buttons inside the result rows; the button's
        /// Tag holds the row's Codigo. Unlike the batch path, the change runs at once on the UI
        /// thread, only for that row.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            // Check...
            Button btn = e.OriginalSource as Button;
            var str = e.ToString();

            if (btn != null)
            {
                try
                {
                    // The amount is read again on each click, so it follows what the boxes show
                    // now; a read that throws leaves 0, which only the price change refuses.
                    _value = _isPercentType ? (decimal)txtIncremento.Value : txtCantidadFija.Value;
                }
                catch
                {
                    _value = 0;
                }

                long id = (long)btn.Tag;

                // Every row sharing the clicked Codigo is visited; an unticked row is left
                // unchanged, though the search still reruns afterwards.
                foreach (var f in _items.Where(f => f.Codigo == id))
                {
                    string name = f.Nombre;

                    // Realizamos la acción sobre el elemento en cuestión...
                    if (f.Checked)
                    {
                        // Only a positive value is applied from a row. Rounding does not use the
                        // value, so it is not checked there. A value that cannot be read counts as
                        // 0 and shows the notice.
                        if (_value > 0 || !_modPrecio)
                        {
                            // Rounding from a row skips the check for a chosen multiple and mode
                            // that brnRedondearPrecios_Click makes, so with no multiple chosen
                            // only the two-decimal round is applied.
                            if (_modPrecio)
                            {
                                if (MessageBoxPridaBex.Show(
                                    String.Format(TextResources.QuestionModPrecioItem, name),
                                    "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                                {
                                    ModificarPrecio(f);
                                }
                            }
                            else
                            {
                                if (MessageBoxPridaBex.Show(
                                        String.Format(TextResources.QuestionRedondearPrecioItem, name),
                                        "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                                        System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                                {
                                    RedondearPrecio(f);
                                }
                            }
                        }
                        else
                        {
                            MessageBoxPridaBex.Show(
                                    TextResources.InfoPorcentajeIncremento,
                                    "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                        }
                    }
                    // The search reruns after each matching row to show the written prices; a
                    // second start while the first is running is skipped by the IsBusy check.
                    if (!_workerSearch.IsBusy )
                        _workerSearch.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Any filter edit drops select-all mode so ticks carry over by Codigo. Text that does not
        /// parse as a long, such as 12a, leaves the previous code filter in place, and an empty box
        /// sets it to 0.
        /// </summary>
        private void tbonSearchCodigo_TextChanged(object sender, TextChangedEventArgs e)
        {
            _iscbSelectAllChecked = false;

            long codigo;
            if (tbonSearchCodigo.Text.Length > 0)
            {
                if (long.TryParse(tbonSearchCodigo.Text, out codigo))
                    _codigoItem = codigo;
            }
            else
                _codigoItem = 0;

            // Si la respuesta es otra búsqueda: OK.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            else
                _searchPending = true;
        }

        /// <summary>
        /// Same pattern as the other filters: a change during a running search only sets
        /// _searchPending, and WorkerSearchRunWorkerCompleted then starts one more search with the
        /// latest values.
        /// </summary>
        private void tbNombre_TextChanged(object sender, TextChangedEventArgs e)
        {
            _iscbSelectAllChecked = false;
            _nombreItem = tbNombre.Text;

            // Si la respuesta es otra búsqueda: OK.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            else
                _searchPending = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _iscbSelectAllChecked = false;
            // Index 0 is treated as no department filter; any other selection filters by the text
            // shown on the chosen combo entry.
            if (cmbDepartamento.SelectedIndex != 0)
                _departamentoItem = ((ComboBoxItem)cmbDepartamento.SelectedItem).Content.ToString();
            else
                _departamentoItem = null;

            // Si la respuesta es otra búsqueda: OK.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            else
                _searchPending = true;
        }

        private void tbFamilia_TextChanged(object sender, TextChangedEventArgs e)
        {
            _iscbSelectAllChecked = false;
            _familiaItem = tbFamilia.Text;

            // Si la respuesta es otra búsqueda: OK.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            else
                _searchPending = true;
        }

        private void tbSubFamilia_TextChanged(object sender, TextChangedEventArgs e)
        {
            _iscbSelectAllChecked = false;
            _subfamiliaItem = tbSubFamilia.Text;

            // Si la respuesta es otra búsqueda: OK.
            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
            else
                _searchPending = true;
        }


        // PESTAÑA MODIFICACIÓN PRECIO
        #region Mod Precio
        /// <summary>
        /// Click en el botón modificar...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnModPrecio_Click(object sender, RoutedEventArgs e)
        {
            // The amount comes from the box matching the mode, with txtIncremento's value cast to
            // decimal; a read that throws leaves 0, which the next check refuses.
            try
            {
                if (_isPercentType)
                    _value = (decimal)txtIncremento.Value;
                else
                    _value = txtCantidadFija.Value;
            }
            catch
            {
                _value = 0;
            }

            // Both halves test the same condition, so a zero amount is refused in either mode;
            // negative amounts pass and lower the prices.
            if ((_isPercentType && _value == 0) || (!_isPercentType && _value == 0))
            {
                MessageBoxPridaBex.Show(
                        TextResources.InfoPorcentajeIncremento,
                        "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            else
            {
                // lbInfoCant holds the ticked count written by RefreshInfo and the tick handlers;
                // if it was never set, Convert.ToInt32 of null gives 0 and the no-selection notice
                // shows.
                if (Convert.ToInt32(lbInfoCant.Content) != 0)
                {
                    if (MessageBoxPridaBex.Show(
                            TextResources.QuestionModPrecioItems,
                            "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {
                        // The list, tabs, select-all box and search group stay disabled for the
                        // whole run, so neither ticks, filters nor the active tab can change while
                        // the worker reads _items and _modPrecio; btnAceptarModPrecio_Click undoes
                        // this.
                        gridControls.Visibility = Visibility.Hidden;
                        gridLoading.Visibility = Visibility.Visible;

                        lstResultado.IsEnabled = false;
                        tabRedondearPrecio.IsEnabled = false;
                        tabModPrecio.IsEnabled = false;
                        cbSelectAll.IsEnabled = false;
                        grpSearch.IsEnabled = false;

                        if (!_workerModificar.IsBusy)
                            _workerModificar.RunWorkerAsync();
                    }
                }
                else
                {
                    MessageBoxPridaBex.Show(
                            TextResources.NoItemsSelected,
                            "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Para que no se marque el checkbox directamente...
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Depth-first walk of the visual tree: each child is tested and then searched before
            // its next sibling, so the first match in that order is returned; no match or any
            // exception gives null.
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
                return null;
            }
            catch (Exception) { return null; }
        }

        private void btnAceptarModPrecio_Click(object sender, RoutedEventArgs e)
        {
            // Reverses what btnModPrecio_Click and the worker hid or disabled, including the
            // tariff choice, and reruns the search so the grid shows the new prices.
            gridControls.Visibility = Visibility.Visible;
            gridLoading.Visibility = Visibility.Hidden;

            lstResultado.IsEnabled = true;
            tabRedondearPrecio.IsEnabled = true;
            tabModPrecio.IsEnabled = true;
            cbSelectAll.IsEnabled = true;
            grpSearch.IsEnabled = true;

            lbTarifa.Visibility = System.Windows.Visibility.Visible;
            rbSI.Visibility = System.Windows.Visibility.Visible;
            rbNO.Visibility = System.Windows.Visibility.Visible;

            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
        }
        #endregion

        // PESTAÑA REDONDEAR PRECIO
        #region Redondeo Precio

        /// <summary>
        /// Eventos que identifican la selección de los combos de los múltiplos.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbMultiplo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Combo indexes map in order to the four multiples; any other index leaves _multiplo
            // unchanged, and it stays 0 until a first valid choice.
            switch (cmbMultiplo.SelectedIndex)
            {
                case 0:
                    _multiplo = Multiplo.Multiplo_0_10;
                    break;

                case 1:
                    _multiplo = Multiplo.Multiplo_0_50;
                    break;

                case 2:
                    _multiplo = Multiplo.Multiplo_1_00;
                    break;

                case 3:
                    _multiplo = Multiplo.Multiplo_5_00;
                    break;
            }
        }

        /// <summary>
        /// Evento que identifica la selección del combo de modo de redondeo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbModoRedondeo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes map in order to the three modes; until one is chosen _modoRedondeo keeps its
            // default 0, which the rounding button refuses.
            switch (cmbModoRedondeo.SelectedIndex)
            {
                case 0:
                    _modoRedondeo = ModoRedondeo.Automatico;
                    break;

                case 1:
                    _modoRedondeo = ModoRedondeo.Alza;
                    break;

                case 2:
                    _modoRedondeo = ModoRedondeo.Baja;
                    break;
            }
        }

        /// <summary>
        /// Mirror of btnAceptarModPrecio_Click for the rounding tab's panels.
        /// </summary>
        private void btnAceptarRedondeo_Click(object sender, RoutedEventArgs e)
        {
            gridControlsR.Visibility = Visibility.Visible;
            gridLoadingR.Visibility = Visibility.Hidden;

            lstResultado.IsEnabled = true;
            tabRedondearPrecio.IsEnabled = true;
            tabModPrecio.IsEnabled = true;
            cbSelectAll.IsEnabled = true;
            grpSearch.IsEnabled = true;

            lbTarifa.Visibility = System.Windows.Visibility.Visible;
            rbSI.Visibility = System.Windows.Visibility.Visible;
            rbNO.Visibility = System.Windows.Visibility.Visible;

            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
        }

        private void brnRedondearPrecios_Click(object sender, RoutedEventArgs e)
        {
            // 0 is no member of either enum, so rounding is refused until both combos have had a
            // valid selection.
            if (_modoRedondeo != 0 && _multiplo != 0)
            {
                if (Convert.ToInt32(lbInfoCant.Content) != 0)
                {
                    if (MessageBoxPridaBex.Show(
                            TextResources.QuestionRedondearPrecioItems,
                            "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {
                        // Same lock-down as the price tab, using the rounding tab's panels;
                        // btnAceptarRedondeo_Click reverses it.
                        gridControlsR.Visibility = Visibility.Hidden;
                        gridLoadingR.Visibility = Visibility.Visible;

                        lstResultado.IsEnabled = false;
                        tabRedondearPrecio.IsEnabled = false;
                        tabModPrecio.IsEnabled = false;
                        cbSelectAll.IsEnabled = false;
                        grpSearch.IsEnabled = false;

                        if (!_workerModificar.IsBusy)
                            _workerModificar.RunWorkerAsync();
                    }
                }
                else
                {
                    MessageBoxPridaBex.Show(
                            TextResources.NoItemsSelected,
                            "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return;
                }
            }
            else
            {
                MessageBoxPridaBex.Show(
                            TextResources.NoMetodoRedondeoSeleccionado,
                            "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        #endregion

        private void tabRedondearPrecio_GotFocus(object sender, RoutedEventArgs e)
        {
            // The last tab to get focus sets the operation read by the worker handlers and the row
            // buttons.
            _modPrecio = false;
        }

        private void tabModPrecio_GotFocus(object sender, RoutedEventArgs e)
        {
            _modPrecio = true;
        }

        /// <summary>
        /// Implementación de la busqueda...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbcModPrecios_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Si la respuesta es otra búsqueda: OK.

            if (!_workerSearch.IsBusy)
                _workerSearch.RunWorkerAsync();
        }

        /// <summary>
        /// Refrescamos los controles de búsqueda...
        /// </summary>
        void RefreshSearchControls()
        {
            // The code box is filled only for a non-zero code, so a seed of 0 leaves it empty.
            if (_codigoItem.ToString() != String.Empty && _codigoItem != 0)
                tbonSearchCodigo.Text = _codigoItem.ToString();

            tbNombre.Text = _nombreItem;
            tbFamilia.Text = _familiaItem;
            tbSubFamilia.Text = _subfamiliaItem;

            int index = 0;
            // Selects the combo entry whose text equals the seeded department; if several match
            // the last wins, and with none matching or a null department the selection is left
            // alone.
            foreach (var item in cmbDepartamento.Items)
            {
                if (_departamentoItem == ((ComboBoxItem)item).Content.ToString())
                    cmbDepartamento.SelectedIndex = index;
                index++;
            }
        }

        /// <summary>
        /// Clase genérica independiente de tipo...
        /// </summary>
        public class GenericItem
        {
            /// <summary>
            /// Tick state shown in the grid; the search worker sets it from _check or from the
            /// previous result, and price changes act only on rows where it is true.
            /// </summary>
            public bool Checked { get; set; }
            /// <summary>
            /// Codigo is the visible code used to carry ticks across searches and to find the row
            /// of a clicked button; ItemID is the table key passed to CommonService.Update.
            /// </summary>
            public long Codigo { get; set; }
            public long ItemID { get; set; }
            public string Nombre { get; set; }
            public string Departamento { get; set; }
            public string Categoria { get; set; }
            public string Clase { get; set; }
            /// <summary>
            /// Sale price as loaded by the last search; changes start from this value, which is why
            /// the Aceptar handlers and row clicks rerun the search after writing.
            /// </summary>
            public decimal Pvp { get; set; }

            /// <summary>
            /// Each numbered slot holds the tariff price for TarifaID 1 to 4 and the row whose
            /// ItemTarifaID is the update key; both stay null when the item has no such tariff.
            /// </summary>
            public decimal? Tarifa1 { get; set; }
            public ItemTarifaRow ItemTarifaRow1 { get; set; }
            public decimal? Tarifa2 { get; set; }
            public ItemTarifaRow ItemTarifaRow2 { get; set; }
            public decimal? Tarifa3 { get; set; }
            public ItemTarifaRow ItemTarifaRow3 { get; set; }
            public decimal? Tarifa4 { get; set; }
            public ItemTarifaRow ItemTarifaRow4 { get; set; }
        }

        /// <summary>
        /// Tipo de elemento del catálogo.
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// These values select the catalogue search in the search worker and the table and key
            /// column in ModificarPrecio and RedondearPrecio.
            /// </summary>
            Servicios = 1,
            Productos = 2,
            Bonos = 3,
        }

        /// <summary>
        /// Modo de redondeo del precio.
        /// </summary>
        public enum ModoRedondeo
        {
            /// <summary>
            /// Numbering starts at 1, so the default 0 of an unset field means no mode chosen,
            /// which brnRedondearPrecios_Click checks.
            /// </summary>
            Automatico = 1,
            Alza = 2,
            Baja = 3,
        }

        /// <summary>
        /// Múltiplo al que se redondea el precio.
        /// </summary>
        public enum Multiplo
        {
            /// <summary>
            /// Also starts at 1 for the same unset check; each member names the step that
            /// CalculaRedondeoPVP rounds to.
            /// </summary>
            Multiplo_0_10 = 1,
            Multiplo_0_50 = 2,
            Multiplo_1_00 = 3,
            Multiplo_5_00 = 4,
        }
    }
}
