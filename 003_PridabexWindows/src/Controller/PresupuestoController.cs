/*
 * Drives the Presupuesto editing screen and a small Almacen screen on top of base controllers.
 * PresupuestoController builds its view lazily and wires keyboard and mouse handlers to it. Digits
 * typed anywhere on the screen are routed into the code box, so that Return turns a code and
 * quantity into a new line on the current presupuesto. The base class calls the On* overrides for
 * search, init, activation, insert and delete, and each of these swaps CurrentPresupuesto and
 * rebinds the detail grid to it. One customer key is shared by new presupuestos and the product
 * refresh, and AlmacenController only supplies and rebuilds an Almacen view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controller.ToolCommand;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Telerik.Windows.Controls;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Input;
using Pridabex.Windows.Controls;
using System.Windows;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Edit controller for presupuesto records; inserts start here only through InitInsert, when
    /// init or activation data carries a ClienteID.
    /// </summary>
    internal class PresupuestoController : EditBaseController
    {
        /// <summary>
        /// One key instance passed to every PresupuestoItem built in OnInitInsert; its ClienteID is
        /// overwritten from activation data and again in RefreshProductos, right before the item
        /// selector refreshes.
        /// </summary>
        private readonly ClienteRowKey _customerKey = new ClienteRowKey();
        private PresupuestoItem _current;
        private PresupuestoView _detailContent;
        private ItemSelectorController _itemController;
        private PresupuestoSearchParams _params;

        public PresupuestoController()
        {            
        }

        /// <summary>
        /// Always false; the only insert path in this controller is InitInsert, called when a
        /// ClienteID arrives in the data.
        /// </summary>
        public override bool AllowNew
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the view on first access and hooks its handlers once. Other methods read
        /// _detailContent directly, so this getter must have run before they touch it, or they
        /// dereference null.
        /// </summary>
        protected override Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new PresupuestoView(this);
                    _detailContent.lstProducto.MouseUp += LstProductoMouseUp;
                    _detailContent.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
                    _detailContent.txtCodigo.PreviewKeyDown += TxtCodigoPreviewKeyDown;

                    // Registered on the list itself so a Click from any button inside a line
                    // bubbles to OnClickEvent, even though the buttons are created per line.
                    _detailContent.lsvLineasPresupuesto.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent,new RoutedEventHandler(OnClickEvent));
                }
                return _detailContent;
            }
        }

        public override SearchParams SearchParams
        {
            // Created on first read and reused, so OnExecSearch sees the same instance the search
            // UI filled in.
            get { return _params ?? (_params = new PresupuestoSearchParams()); }
        }

        public override bool IsDeleteAllowed
        {
            // Delete is offered only while a presupuesto is loaded or being inserted.
            get { return CurrentPresupuesto != null; }
        }

        public PresupuestoItem CurrentPresupuesto
        {
            get { return _current; }
            // Moves the Created subscription from the old item to the new one, so only the current
            // item updates command state. Assigning the same instance returns early and avoids a
            // double subscription.
            private set
            {
                if ((_current == value))
                {
                    return;
                }
                if ((_current != null))
                {
                    _current.Created -= PresupuestoItem_Created;
                }
                _current = value;
                if ((_current != null))
                {
                    _current.Created += PresupuestoItem_Created;
                }
            }
        }

        /// <summary>
        /// Lets the tool commands re-query CanExecute once the current item raises Created.
        /// </summary>
        void PresupuestoItem_Created(object sender, EventArgs e)
        {
            ToolCommands?.RaiseCanExecutedChanged();
        }

        public override bool NeedPreviewInput
        {
            get { return true; }
        }

        /// <summary>
        /// Lets the user drive the screen without focusing the code box: Return adds a line, and
        /// Back or Delete are forwarded to the code box. Events that already come from a TextBox
        /// pass through untouched, so normal typing still works.
        /// </summary>
        public override void OnPreviewKeyDown(KeyEventArgs e)
        {
            //scenario: typing textbox
            if ((e.OriginalSource is TextBox))
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    if (CurrentPresupuesto != null)
                    {
                        SearchItem();
                    }
                    break;
                case Key.Back:
                case Key.Delete:
                    // simulate Keydown event to searchitem textbox
                    UIElement txt = _detailContent.txtCodigo;
                    // A new KeyDown with the same key is raised on txtCodigo. The original event
                    // is then marked handled, so the key is not also processed where focus was.
                    KeyEventArgs evt = new KeyEventArgs(Keyboard.PrimaryDevice,Keyboard.PrimaryDevice.ActiveSource, 0, e.Key);
                    evt.RoutedEvent = UIElement.KeyDownEvent;
                    evt.Source = txt;
                    txt.RaiseEvent(evt);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Re-raises digits typed outside any text box as TextInput on txtCodigo, so an item code
        /// can be typed from anywhere on the screen. For example, "7" goes to the code box and "a"
        /// is swallowed; empty text passes, since TrueForAll is true for an empty array.
        /// </summary>
        public override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            //scenario: typing textbox
            if ((e.OriginalSource is TextBox))
            {
                return;
            }

            //disallow all char except numbers
            if (!(Array.TrueForAll(e.Text.ToCharArray(), char.IsNumber)))
            {
                e.Handled = true;
                return;
            }

            UIElement txt = _detailContent.txtCodigo;
            TextComposition tmpEvent = new TextComposition(InputManager.Current, txt, e.Text);
            TextCompositionEventArgs evt = new TextCompositionEventArgs(Keyboard.PrimaryDevice, tmpEvent);
            evt.RoutedEvent = UIElement.TextInputEvent;
            txt.RaiseEvent(evt);
        }

        /// <summary>
        /// Needed because OnPreviewKeyDown ignores events coming from text boxes, so Return inside
        /// the code box would otherwise add nothing.
        /// </summary>
        private void TxtCodigoPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // used on keydown only
            if (e.Key != Key.Return && e.Key != Key.Return) return;

            if (CurrentPresupuesto != null)
            {
                SearchItem();
            }
        }

        /// <summary>
        /// Parses the code as a long and hands it, with the quantity from txtCantidad, to AddLinea.
        /// For example, code "1234" with quantity 3 calls AddLinea(1234, 3); on true the list
        /// scrolls to its last line and the quantity resets to 1. An unparsable code shows the
        /// numeric-values warning, and after the empty check every path ends by clearing the code
        /// box.
        /// </summary>
        private void SearchItem()
        {
            if (String.IsNullOrEmpty(_detailContent.txtCodigo.Text))
            {
                return;
            }
            try
            {
                long id;
                if (long.TryParse(_detailContent.txtCodigo.Text, out id))
                {
                    // A FormatException or ArgumentException thrown while converting the quantity
                    // is caught below and shown as the same numeric warning.
                    int amount = Convert.ToInt32(_detailContent.txtCantidad.Value);
                    if (CurrentPresupuesto.AddLinea(id, amount))
                    {
                        if (_detailContent.lsvLineasPresupuesto.Items.Count > 0)
                        {
                            _detailContent.lsvLineasPresupuesto.ScrollIntoView(_detailContent.lsvLineasPresupuesto.Items[_detailContent.lsvLineasPresupuesto.Items.Count - 1]);
                        }
                        _detailContent.txtCantidad.Value = 1;
                    }
                    else
                    {
                        _detailContent.txtCodigo.Text = string.Empty;
                    }               
                    _detailContent.txtCodigo.Focus();
                }
                else
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos,"Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (FormatException)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch (ArgumentException)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            _detailContent.txtCodigo.Text = string.Empty;
        }

        protected override ToolCommandsEditBase OnCreateToolCommands()
        {
             return new PresupuestoToolCommands(this);
        }

        /// <summary>
        /// Any Button click inside the lines list asks for confirmation and then removes the line
        /// whose number is in the button's Tag. Clicks on other elements, or with no current
        /// presupuesto, do nothing.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            if (CurrentPresupuesto == null) return;

            Button tmp = e.OriginalSource as Button;
            if (tmp != null && MessageBoxPridaBex.Show (TextResources.QuestionDeleteLineaInPresupuesto, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // The unboxing cast needs Tag to hold an int.
                CurrentPresupuesto.RemoveLinea((int) tmp.Tag);
            }
            
        }

        #region Base

        /// <summary>
        /// Queries only when at least one filter is set: with no customer, no code and neither
        /// date, an empty list comes back instead of a service call. The end date, when present,
        /// goes through AddTime before it is passed on.
        /// </summary>
        protected override IList OnExecSearch()
        {
            if (_params.ClienteID == Guid.Empty && string.IsNullOrEmpty(_params.PresupuestoCode) && _params.FechaInicial == null && _params.FechaFinal == null) return new List<PresupuestoSearchResult>();

            return Service.Venta.SearchPresupuesto(_params.ClienteID, _params.PresupuestoCode, _params.FechaInicial, _params.FechaFinal == null ? new DateTime?() : _params.FechaFinal.Value.AddTime());
        }

        /// <summary>
        /// Creates the item selector before any early return, so the selector grid always gets a
        /// DataContext. When the data carries a ClienteID, it starts a new presupuesto for that
        /// customer and shows the customer in the search parameters.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);
            _itemController = new ItemSelectorController();
            _detailContent.grdItemSelector.DataContext = _itemController;

            if (data == null || !data.ContainsKey("ClienteID"))
            {
                return;
            }
            // The unboxing cast needs the ClienteID entry to hold a Guid; any other type throws
            // InvalidCastException.
            _customerKey.ClienteID = (Guid) data["ClienteID"];
            InitInsert();

            PresupuestoSearchParams search = SearchParams as PresupuestoSearchParams;
            if (search != null)
            {
                // Loads the customer through the service and copies its fields into the result
                // object assigned to SelectedCustomer.
                Cliente customer = Service.Venta.GetCliente(_customerKey);
                ClienteFotoSearchResult result = new ClienteFotoSearchResult()
                    {
                        ClienteID = _customerKey.ClienteID,
                        Nombre = customer.Nombre,
                        Apellidos = customer.Apellidos,
                        TelefonoFijo = customer.TelefonoFijo,
                        TelefonoMovil = customer.TelefonoMovil,
                        Sexo = customer.Sexo,
                        Nif = customer.Nif
                    };

                search.SelectedCustomer = result;
            }
        }

        /// <summary>
        /// Without a ClienteID it only rebinds the grid to the current presupuesto, enabling it
        /// only when one exists, and refreshes products. With a ClienteID it does the same work as
        /// OnInit: it starts a new presupuesto and sets the selected customer.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            if (data == null || !data.ContainsKey("ClienteID"))
            {

                bool current = CurrentPresupuesto != null;
                _detailContent.grdPresupuesto.DataContext = CurrentPresupuesto;
                _detailContent.grdPresupuesto.IsEnabled = current;
                RefreshProductos();
                return;
            }
            _customerKey.ClienteID = (Guid) data["ClienteID"];
            InitInsert();

            PresupuestoSearchParams search = SearchParams as PresupuestoSearchParams;
            if (search != null)
            {
                Cliente customer = Service.Venta.GetCliente(_customerKey);
                ClienteFotoSearchResult result = new ClienteFotoSearchResult()
                {
                    ClienteID = _customerKey.ClienteID,
                    Nombre = customer.Nombre,
                    Apellidos = customer.Apellidos,
                    TelefonoFijo = customer.TelefonoFijo,
                    TelefonoMovil = customer.TelefonoMovil,
                    Sexo = customer.Sexo,
                    Nif = customer.Nif
                };

                search.SelectedCustomer = result;
            }
        }

        /// <summary>
        /// Each insert builds a new item from the shared customer key, binds and enables the grid,
        /// then refreshes products for that customer.
        /// </summary>
        protected override void OnInitInsert()
        {
            CurrentPresupuesto = new PresupuestoItem(_customerKey) ;
            _detailContent.grdPresupuesto.DataContext = CurrentPresupuesto;
             _detailContent.grdPresupuesto.IsEnabled = true;           
            RefreshProductos();

        }

        /// <summary>
        /// Shows a confirmation that names the presupuesto code, and a No leaves everything
        /// unchanged. On Yes the record is deleted by ID through the service, and the field is
        /// cleared before the base delete step runs.
        /// </summary>
        protected override void OnInitDelete()
        {
            if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionDeletePresupuesto, _current.PresupuestoCode), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes) return;
   
            Service.Venta.DeletePresupuesto(new PresupuestoRowKey(){PresupuestoID = _current.PresupuestoID});
            _current = null;
            base.OnInitDelete();
        }

        /// <summary>
        /// Finds the search row with the current PresupuestoID; returns null when none is current
        /// or no row matches. The cast expects the list type that OnExecSearch returns.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (CurrentPresupuesto != null)
            {
                return (view as List<PresupuestoSearchResult>).FirstOrDefault(item => item.PresupuestoID == CurrentPresupuesto.PresupuestoID);
            }
            return null;
        }

        /// <summary>
        /// Syncs the detail with the selected search row. No row clears and disables the grid, and
        /// a different PresupuestoID loads a new item by key. The same ID keeps the existing
        /// instance and its state.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            PresupuestoSearchResult tmp = current as PresupuestoSearchResult;
            if (tmp == null)
            {
                CurrentPresupuesto = null;
                _detailContent.grdPresupuesto.DataContext = CurrentPresupuesto;
                _detailContent.grdPresupuesto.IsEnabled = false;
            }
            else
            {
                if (CurrentPresupuesto == null)
                {
                    var key = new PresupuestoRowKey() { PresupuestoID = tmp.PresupuestoID };
                    CurrentPresupuesto = new PresupuestoItem(key);
                    _detailContent.grdPresupuesto.DataContext = CurrentPresupuesto;
                }
                else if (CurrentPresupuesto.PresupuestoID != tmp.PresupuestoID)
                {
                    var key = new PresupuestoRowKey() { PresupuestoID = tmp.PresupuestoID };
                    CurrentPresupuesto = new PresupuestoItem(key);
                    _detailContent.grdPresupuesto.DataContext = CurrentPresupuesto;
                }
                _detailContent.grdPresupuesto.IsEnabled = true;
            }
        }

        #endregion

        #region Extras

        /// <summary>
        /// Adds the selected product with the chosen quantity, but only when the click's original
        /// source is a Rectangle, so clicks elsewhere in the list are ignored. Afterwards it
        /// scrolls to the last line, resets the quantity to 1 and switches to View state.
        /// </summary>
        void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(Rectangle))
            {
                var tmp = _detailContent.lstProducto.SelectedItem as ItemSearchResult;
                if (tmp != null)
                {
                    int amount = Convert.ToInt32(_detailContent.txtCantidad.Value);
                    CurrentPresupuesto.AddLinea(tmp.ItemID, amount);
                    if (_detailContent.lsvLineasPresupuesto.Items.Count > 0)
                    {
                        _detailContent.lsvLineasPresupuesto.ScrollIntoView(_detailContent.lsvLineasPresupuesto.Items[_detailContent.lsvLineasPresupuesto.Items.Count - 1]);
                    }
                    _detailContent.txtCantidad.Value = 1;
                    ChangeState(EditBaseControllerState.View);
                }
            }
        }

        /// <summary>
        /// Copies the current presupuesto's customer ID into the shared key before refreshing the
        /// item selector. It does nothing when no presupuesto is current.
        /// </summary>
        public void RefreshProductos()
        {
            if (CurrentPresupuesto == null) return;
            _customerKey.ClienteID = CurrentPresupuesto.Cliente.ClienteID;
            _itemController.Refresh();
        }
        #endregion


    }

    /// <summary>
    /// Controller for the Almacen screen; it only provides the view.
    /// </summary>
    internal class AlmacenController : BaseController
    {
        private Almacen _content;

        public override Control Content
        {
            // Builds the view on the first read if none exists yet.
            get { return _content ?? (_content = new Almacen(this)); }
        }

        /// <summary>
        /// Typed access to Content; reading it builds the view if needed.
        /// </summary>
        public Almacen Almacen
        {
            get { return Content as Almacen; }
        }

        #region BaseController

        /// <summary>
        /// Each activation replaces the view with a new Almacen, so later Content reads return the
        /// new instance instead of the one built before.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            _content = new Almacen(this);
        }

        #endregion
    }
}
