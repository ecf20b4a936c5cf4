/*
 * Runs the sales screen of the point-of-sale window: it builds the view lazily, routes keyboard
 * and scanner input to a code box or a product search box, and turns codes into employee changes,
 * client tickets or ticket lines. Ticket state lives in the shared TicketManager.Current. This
 * controller reads and changes that state, and enables or disables parts of the screen depending
 * on whether the last cash-register session is still open. OnInit and OnActivate reload the
 * catalog and that session on a background worker, then pick the working employee. Routed commands
 * and button clicks handle payment, cancellation, discounts, client editing, bono lines and
 * copying past tickets into the current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Services.Client;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Extensions;
using Pridabex.Windows.Input;
using Pridabex.Windows.Source.Base;
using Service = Pridabex.Windows.Service;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Pridabex.Windows.Source
{
	internal class VentaController : BaseController
	{
		/// <summary>
		/// Static so that the static MostarSeleccionEmpleados can read it. It holds the dictionary
		/// passed to the latest OnInit or OnActivate, and an "empleadoID" entry there overrides the
		/// employee passed to the selection dialog.
		/// </summary>
		private static Dictionary<string, object> _data = new Dictionary<string, object>();
		/// <summary>
		/// Employee chosen by the static new-ticket and cash-drawer handlers. Each handler sets it
		/// back to null once it has been used, so the next action asks again.
		/// </summary>
		private static EmpleadoRowKey _emplKey = null;

		/// <summary>
		/// The view. It is created on first access to Content, and every other member dereferences
		/// it, so Content must have been read before input or command handlers run.
		/// </summary>
		private Ventas _current;
		/// <summary>
		/// The generic client a ticket had before NewElementCommandHandler started creating a real
		/// client. It is restored when the name box is left empty.
		/// </summary>
		private Cliente _cliente;
		private ItemSelectorController _itemController;
		private List<TicketRow> _tickets;
		/// <summary>
		/// Last cash-register history, loaded by the background workers. The search-in-diary and
		/// tickets-history can-execute handlers read this cached copy instead of querying the
		/// service again.
		/// </summary>
		private CajaHistoricoRow _hist;

		public override Control Content
		{
			get
			{
				// _current is assigned before InitCommandBinding runs. InitCommandBinding reads
				// Content again, and that nested read must return the existing view instead of
				// entering this block a second time.
				if (_current == null)
				{
					_current = new Ventas(this);
					_tickets = new List<TicketRow>();

					//Commands
					this.InitCommandBinding();

					_current.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
					_current.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);

					// One bubbling Click handler per list catches every button inside the list
					// rows. OnClickEvent then tells the buttons apart by their DataContext type
					// and Name.
					_current.lsvServiciosPendientes.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnClickEvent));
					_current.lsvServiciosUsados.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnClickEvent));
					_current.lsvLastTickets.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnClickEvent));
					_current.lsvLineasTicket.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnClickEvent));

					_current.lstProducto.MouseUp += new MouseButtonEventHandler(this.LstProductoMouseUp);

					_current.sbtnCierreRapidoTicket.Click += new RoutedEventHandler(this.SbtnCierreRapidoTicketClick);
					_current.miEfectivo.Click += new RoutedEventHandler(this.MiEfectivoClick);
					_current.miTarjeta.Click += new RoutedEventHandler(this.MiTarjetaClick);

					_current.btnNuevoTicket.Click += new RoutedEventHandler(BtnNuevoTicketClick);
					_current.btnNuevaTicketa.Click += new RoutedEventHandler(BtnNuevaTicketaClick);

					TicketManager.Current.Tickets.CurrentChanged += new EventHandler(this.TicketsCurrentChanged);

					// Locks or unlocks the grids right away. OnInit's worker calls it again once
					// data has loaded.
					this.CheckIfCajaOpened();
				}
				return _current;
			}
		}

		public override bool NeedPreviewInput
		{
			get { return true; }
		}

		public override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			var src = e.OriginalSource;
			// Typing directly into any text box is left alone. Only keys typed elsewhere on the
			// screen are redirected.
			if (src is TextBox || src is TextBoxDecimal || src is TextBoxOnlyNumeric || src is TextBoxNumeric)
				return;

			UIElement element = null;

			var isdigits = Array.TrueForAll(e.Text.ToCharArray(), char.IsNumber);

			// Routing rule: text already in the code box keeps digits there and drops anything
			// else. Text in the search box takes all input. With both boxes empty, digits start a
			// code and anything else starts a search. For example, "7" typed on an empty screen
			// goes to txtCodigo, while "a" typed while txtCodigo holds "12" is not redirected.
			if (!string.IsNullOrEmpty(_current.txtCodigo.Text))
			{
				if (isdigits)
					element = _current.txtCodigo;
			}
			else if (!string.IsNullOrEmpty(_current.txtSearchProducto.Text))
				element = _current.txtSearchProducto;
			else
				element = isdigits ? _current.txtCodigo : _current.txtSearchProducto;

			if (element == null)
				return;

			// Raises a fresh TextInput event on the chosen box, so the box handles the characters
			// as if the user had typed them there.
			var comp = new TextComposition(InputManager.Current, element, e.Text);
			var textArgs = new TextCompositionEventArgs(Keyboard.PrimaryDevice, comp)
			{
				RoutedEvent = UIElement.TextInputEvent
			};
			element.RaiseEvent(textArgs);
		}

		public override void OnPreviewKeyDown(KeyEventArgs e)
		{
			var src = e.OriginalSource;
			// Key presses that start inside the search box, the recipient name boxes or the
			// numeric boxes are left to those controls.
			if (src == _current.txtSearchProducto
				|| src == _current.txtNombreDest
				|| src == _current.txtApellidosDest
				|| src is TextBoxDecimal
				|| src is TextBoxOnlyNumeric)
				return;

			switch (e.Key)
			{
				case Key.Return:
					// Enter always counts as handled. The code box is cleared only when
					// SearchOnCodigo reports that it used the code, so a rejected code stays
					// visible for correction.
					if (this.SearchOnCodigo())
						_current.txtCodigo.Clear();
					e.Handled = true;
					break;

				case Key.Back:
				case Key.Delete:
					UIElement element = null;
					if (!string.IsNullOrEmpty(_current.txtCodigo.Text))
						element = _current.txtCodigo;
					// This check runs second, so when both boxes hold text, Back and Delete are
					// sent to the search box.
					if (!string.IsNullOrEmpty(_current.txtSearchProducto.Text))
						element = _current.txtSearchProducto;
					if (element == null)
						return;
					// Replays the key as a KeyDown on the target box so it edits its own text.
					var comp = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, e.Key)
					{
						RoutedEvent = UIElement.KeyDownEvent,
						Source = element
					};
					element.RaiseEvent(comp);
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// Interprets a whole scanned or typed string in priority order. An employee code comes
		/// first, then a client code that selects or opens tickets, then a numeric item ID added to
		/// the current ticket. Item lookup needs a current ticket. Without one the string is
		/// ignored once the first two checks fail.
		/// </summary>
		public override void OnDirectTextInput(string str)
		{
			if (TicketManager.Current.EmpleadoManager.MoveCurrentTo(str))
				return;

			if (SearchOrSelectByClienteCode(str))
				return;

			if (TicketManager.Current.CurrentTicket == null)
				return;
			if (long.TryParse(str, out long itemId))
			{
				if (!AddLine(itemId))
					MessageBoxPridaBex.Show(Localization.TextResources.VENTAS_Error_CodBarrasInvalid, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
				MessageBoxPridaBex.Show(Localization.TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public override void OnDirectTextInput(IList<Key> keys)
		{
			var elem = Keyboard.FocusedElement;
			// When a text box has focus, the keys are left to it. The only exception is Enter in
			// the code box, which triggers the item search.
			if (elem != null && (elem is TextBox || elem is TextBoxDecimal || elem is TextBoxOnlyNumeric || elem is TextBoxNumeric))
			{
				if (elem == _current.txtCodigo)
				{
					if (keys.Contains(Key.Return))
						this.SearchItem();
				}
				return;
			}

			UIElement element = null;
			// Uses the same routing as OnPreviewTextInput, with IsAllDigitOrControl deciding which
			// box counts as numeric input.
			if (string.IsNullOrEmpty(_current.txtCodigo.Text) && string.IsNullOrEmpty(_current.txtSearchProducto.Text))
				element = keys.IsAllDigitOrControl() ? _current.txtCodigo : _current.txtSearchProducto;
			else
			{
				if (!string.IsNullOrEmpty(_current.txtCodigo.Text))
				{
					if (keys.IsAllDigitOrControl())
						element = _current.txtCodigo;
				}
				else
					element = _current.txtSearchProducto;
			}
			if (element != null)
			{
				// The printable text is delivered before the key loop. Enter is processed after
				// it, so SearchItem sees the new digits.
				var text = keys.ToText();
				if (!string.IsNullOrEmpty(text))
				{
					var comp = new TextComposition(InputManager.Current, element, text);
					var textArgs = new TextCompositionEventArgs(Keyboard.PrimaryDevice, comp)
					{
						RoutedEvent = UIElement.TextInputEvent
					};
					element.RaiseEvent(textArgs);
				}

				foreach (var key in keys)
				{
					switch (key)
					{
						case Key.Back:
						case Key.Delete:
							var ps = PresentationSource.FromVisual(element);
							var comp = new KeyEventArgs(Keyboard.PrimaryDevice, ps, 0, key)
							{
								RoutedEvent = UIElement.KeyDownEvent,
								Source = element
							};
							element.RaiseEvent(comp);
							break;
						case Key.Return:
							this.SearchItem();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the code was used. That covers an employee or client match, and also a
		/// numeric item ID even when adding it failed and a message was shown. Returns false for an
		/// empty box, a missing ticket or a non-numeric code, and the caller then keeps the text.
		/// </summary>
		public bool SearchOnCodigo()
		{
			var str = _current.txtCodigo.Text;
			if (string.IsNullOrEmpty(str))
				return false;

			if (TicketManager.Current.EmpleadoManager.MoveCurrentTo(str))
				return true;

			if (SearchOrSelectByClienteCode(str))
				return true;

			if (TicketManager.Current.CurrentTicket == null)
				return false;

			if (long.TryParse(str, out long itemId))
			{
				if (!AddLine(itemId))
					MessageBoxPridaBex.Show(Localization.TextResources.VENTAS_Error_CodBarrasInvalid, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return true;
			}
			else
				MessageBoxPridaBex.Show(Localization.TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);

			return false;
		}

		/// <summary>
		/// Item-only search from the code box. After the employee and client checks are passed and
		/// a lookup is attempted, the box is always cleared. It stays unchanged only when it was
		/// empty or no ticket is open.
		/// </summary>
		public void SearchItem()
		{
			if (string.IsNullOrEmpty(_current.txtCodigo.Text))
				return;
			if (TicketManager.Current.CurrentTicket == null)
				return;

			if (long.TryParse(_current.txtCodigo.Text, out long itemId))
			{
				if (!AddLine(itemId))
					MessageBoxPridaBex.Show(Localization.TextResources.VENTAS_Error_CodBarrasInvalid, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
				MessageBoxPridaBex.Show(Localization.TextResources.ErrorValoresNumericos, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);

			_current.txtCodigo.Text = string.Empty;
		}

		public bool AddLine(long itemId)
		{
			// The quantity comes from the quantity box. It is reset to 1 only after a successful
			// add, so a failed add keeps the chosen quantity for the next try.
			var amount = Convert.ToInt32(_current.txtCantidad.Value);
			if (AddLine(itemId, amount))
			{
				// Scrolls to the last line, where the new line is expected to appear.
				if (_current.lsvLineasTicket.Items.Count > 0)
					_current.lsvLineasTicket.ScrollIntoView(_current.lsvLineasTicket.Items[_current.lsvLineasTicket.Items.Count - 1]);
				_current.txtCantidad.Value = 1;
				return true;
			}
			return false;
		}

		public bool AddLine(long itemId, int amount)
		{
			var ret = false;
			// One catalog lookup fills at most the matching row. Product is checked first, then
			// service, then bono, and only products take the quantity into account in their
			// checks.
			Service.Catalogo.GetProductoOrServicioOrBono(itemId, out ProductoRow product, out ServicioRow service, out BonoRow bono);
			if (product != null || service != null || bono != null)
			{
				var isVisible = false;
				if (product != null)
					isVisible = CheckAddProduct(product, amount);
				else if (service != null)
					isVisible = this.CheckAddService(service);
				else
					isVisible = this.CheckAddBono(bono);

				// The line is added only when the item passed its checks and a ticket is still
				// current. The current employee is stored on the new line.
				if (isVisible && TicketManager.Current.CurrentTicket != null)
				{
					TicketManager.Current.CurrentTicket.AddLinea(itemId, amount, null, TicketManager.Current.EmpleadoManager.CurrentKey);
					ret = true;
				}
			}
			return ret;
		}

		/// <summary>
		/// Every open ticket whose client code matches becomes current in turn, so with two matches
		/// the later one in the collection ends up selected. Only when no open ticket matches is
		/// the service searched. A new ticket is then opened for each client it returns.
		/// </summary>
		public bool SearchOrSelectByClienteCode(string code)
		{
			bool ret = false;
			var selected = false;
			if (TicketManager.Current.Tickets.Count > 0)
			{
				foreach (TicketItem item in TicketManager.Current.Tickets)
				{
					if (item.Cliente.Codigo == code)
					{
						TicketManager.Current.Tickets.MoveCurrentTo(item);
						ret = true;
						selected = true;
					}
				}
			}
			if (!selected)
			{
				var clients = Service.Venta.SearchClienteByCode(code);
				if (clients.Count > 0)
				{
					ret = true;
					foreach (var client in clients)
					{
						TicketManager.Current.AddTicket(new ClienteRowKey { ClienteID = client.ClienteID });
					}
				}
			}
			return ret;
		}

		private bool CheckAddProduct(ProductoRow product, int amount)
		{
			if (product != null)
			{
				// Deleted, inactive or internal-use products are refused silently, and the code
				// box is cleared.
				if (product.Eliminado || !product.Activo || product.UsoInterno)
				{
					_current.txtCodigo.Text = string.Empty;
					return false;
				}
				if (Parameters.Default.MostrarStock)
				{
					var amountDelivered = 0;
					if (TicketManager.Current.CurrentTicket != null)
						 amountDelivered = TicketManager.Current.CurrentTicket.Lineas.Where(line => line.ItemID == product.ProductoID).Sum(line => line.Cantidad);
					if (product.Stock.HasValue)
					{
						if (amountDelivered + amount > product.Stock.Value)
						{
							// Yes allows the add and No refuses it. This path returns before the
							// lines tab is focused.
							return (MessageBoxPridaBex.Show(Localization.TextResources.QuestionAddProductNoStock, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == MessageBoxResult.No) ? false : true;
						}
					}
				}
				// Brings the ticket lines tab forward so the new line is visible.
				var panelLineas = _current.tbiLineasTicket;
				panelLineas.Focus();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Services are refused only when deleted or inactive. There is no stock or client check.
		/// </summary>
		private bool CheckAddService(ServicioRow service)
		{
			if (service.Eliminado || !service.Activo)
			{
				_current.txtCodigo.Text = string.Empty;
				return false;
			}
			var panelLineas = _current.tbiLineasTicket;
			panelLineas.Focus();
			return true;
		}

		/// <summary>
		/// Reads the current ticket's client, so a current ticket is expected here. The text-entry
		/// callers check for one before they call AddLine.
		/// </summary>
		private bool CheckAddBono(BonoRow bono)
		{
			if (bono.Eliminado || !bono.Activo)
			{
				_current.txtCodigo.Text = string.Empty;
				return false;
			}
			// Bonos cannot be sold to either generic client. They need an identified client.
			if (TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) || TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosMujer))
			{
				MessageBoxPridaBex.Show(Localization.TextResources.ErrorBonoCliente, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// A bono with no services attached is refused with a warning.
			var servicios = Service.Catalogo.GetServiciosByBono(new BonoRowKey { BonoID = bono.BonoID });
			if (servicios.Count == 0)
			{
				MessageBoxPridaBex.Show(Localization.TextResources.BonoVacio, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		protected override void OnInit(Dictionary<string, object> data)
		{
			// Stored in the static field so that later employee selection can take an employee ID
			// supplied by the opening screen.
			_data = data;
			_itemController = new ItemSelectorController
			{
				UseBonus = true,
				UseProfessional = false
			};

			// Catalog refresh and the history lookup run off the UI thread. The completion handler
			// then binds the grids and checks employees and the cash register. base.OnInit runs
			// right after the worker starts, so it does not wait for these steps.
			BackgroundWorker bw = new BackgroundWorker()
			{
				WorkerSupportsCancellation = true
			};

			bw.DoWork += new DoWorkEventHandler(
				(object sender, DoWorkEventArgs e) =>
				{
					// The second argument is true only when the department parameter equals 1.
					_itemController.Refresh(Parameters.Default.Producto, Parameters.Default.Departamento.Equals(1));
					_hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
				});

			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(object sender, RunWorkerCompletedEventArgs e) =>
				{
					// The data contexts are set only after the refresh, so the item selector binds
					// to loaded data.
					_current.grdItemSelector.DataContext = _itemController;
					_current.grdTickets.DataContext = TicketManager.Current.Tickets;
					_current.grdEmpleados.DataContext = TicketManager.Current.EmpleadoManager.View;

					this.CheckEmpleados();
					this.CheckIfCajaOpened();
				});

			if ((bw.IsBusy != true))
				bw.RunWorkerAsync();

			base.OnInit(data);
		}

		protected override void OnActivate(Dictionary<string, object> data)
		{
			// Repeats OnInit's background reload on each activation. It also rebinds the employee
			// grid after the employee check.
			_data = data;

			BackgroundWorker bw = new BackgroundWorker()
			{
				WorkerSupportsCancellation = true
			};

			bw.DoWork += new DoWorkEventHandler(
				(object sender, DoWorkEventArgs e) =>
				{
					_itemController.Refresh(Parameters.Default.Producto, Parameters.Default.Departamento.Equals(1));
					_hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
				});

			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(object sender, RunWorkerCompletedEventArgs e) =>
				{
					this.CheckEmpleados();
					this.CheckIfCajaOpened();

					_current.grdEmpleados.DataContext = TicketManager.Current.EmpleadoManager.View;
				});

			if ((bw.IsBusy != true))
				bw.RunWorkerAsync();

			// Runs on the UI thread while the worker is still busy. It swaps the current ticket's
			// client object for a freshly fetched copy with the same ID.
			if (TicketManager.Current.CurrentTicket != null)
				if (TicketManager.Current.CurrentTicket.Cliente != null)
					TicketManager.Current.CurrentTicket.Cliente = Service.Venta.GetCliente(new ClienteRowKey { ClienteID = TicketManager.Current.CurrentTicket.Cliente.ClienteID });

			base.OnActivate(data);
		}

		/// <summary>
		/// Asks for an employee through the selection dialog. The dialog is shown only when one of
		/// the two employee parameters is on and the employee view is not empty. If the dialog is
		/// confirmed and a key was already given (or came from _data), that key is returned instead
		/// of the dialog's choice. On cancel, or when no dialog is shown, the incoming key is
		/// returned unchanged and may be null.
		/// </summary>
		public static EmpleadoRowKey MostarSeleccionEmpleados(EmpleadoRowKey emplKey, bool isPasswordRequired)
		{
			SeleccionEmpleado seleccionEmpleados = null;

			if (_data != null)
				if (_data.ContainsKey("empleadoID"))
					emplKey = new EmpleadoRowKey { EmpleadoID = (Guid)_data["empleadoID"] };

			if (Parameters.Default.ActivarEmpleado || Parameters.Default.ActivarEmpleadoCajonVentas)
			{
				if (TicketManager.Current.EmpleadoManager.View.Count > 0)
				{
					seleccionEmpleados = new SeleccionEmpleado(false, emplKey, isPasswordRequired);
					var resultado = seleccionEmpleados.CustomShowDialog();
					if (resultado.HasValue && resultado.Value)
					{
						if (emplKey != null)
							return emplKey;

						return emplKey = seleccionEmpleados.SelectedEmpleado;
					}
				}
			}
			return emplKey;
		}

		public void CheckEmpleados()
		{
			EmpleadoRowKey emplKey = null;

			// With employee mode on, an employee must be chosen. A null result sends the user back
			// to the start screen.
			if (Parameters.Default.ActivarEmpleado)
			{
				emplKey = MostarSeleccionEmpleados(emplKey, Parameters.Default.ActivarPasswordVentas);

				if (emplKey == null)
				{
					PantallaController.Show(typeof(InicioController));

					return;
				}

				TicketManager.Current.EmpleadoManager.MoveCurrentTo(emplKey);
			}
			else
			{
				if (emplKey != null)
				{
					if (!emplKey.EmpleadoID.Equals(Guid.Empty))
					{
						TicketManager.Current.EmpleadoManager.MoveCurrentTo(emplKey);
						return;
					}
				}

				// Fallback order: the signed-in user first, then the employee configured for
				// sales.
				if (Security.Current != null)
					TicketManager.Current.EmpleadoManager.MoveCurrentTo(Security.Current);
				else
				{
					try
					{
						var empleadoKey = new EmpleadoRowKey { EmpleadoID = new Guid(Parameters.Default.EmpleadoVentas) };

						TicketManager.Current.EmpleadoManager.MoveCurrentTo(empleadoKey);
					}

					catch (Exception)
					{
						// If the configured employee ID cannot be turned into a Guid, no employee
						// is selected.
						TicketManager.Current.EmpleadoManager.MoveCurrentTo((EmpleadoRow)null);
					}
				}
			}
		}

		/// <summary>
		/// A session counts as open when a last history record exists and has no closing date. When
		/// open, this returns its CajaID and enables the screen. Otherwise it returns 0, disables
		/// selling, shows the closed label and hides the demo labels.
		/// </summary>
		private int CheckIfCajaOpened()
		{
			var hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
			if (hist != null)
			{
				if (!hist.FechaCierre.HasValue)
				{
					_current.grdItemSelector.IsEnabled = true;
					_current.grdTickets.IsEnabled = true;
					_current.grdEmpleados.IsEnabled = true;
					_current.lbCajaCerrada.Visibility = System.Windows.Visibility.Collapsed;

					// The demo labels are shown only when the licence check fails.
					if (!Service.Licensing.IsValid())
					{
						_current.lbVersionDemo1.Visibility = System.Windows.Visibility.Visible;
						_current.lbVersionDemo2.Visibility = System.Windows.Visibility.Visible;
					}

					// Passes FechaCierre, which is null here, as the end of the range. The tickets
					// button is enabled only when the open session already contains tickets.
					var tickets = Service.VentaHistory.GetTickets(null, null, hist.FechaInicio, hist.FechaCierre);
					_current.btnTickets.IsEnabled = tickets.Count == 0 ? false : true;

					return hist.CajaID;
				}
				else
				{
					_current.grdItemSelector.IsEnabled = false;
					_current.grdTickets.IsEnabled = false;
					_current.lbCajaCerrada.Visibility = System.Windows.Visibility.Visible;

					_current.lbVersionDemo1.Visibility = System.Windows.Visibility.Collapsed;
					_current.lbVersionDemo2.Visibility = System.Windows.Visibility.Collapsed;

					_current.btnTickets.IsEnabled = false;
					_current.grdEmpleados.IsEnabled = false;

					return 0;
				}
			}
			else
			{
				_current.grdItemSelector.IsEnabled = false;
				_current.grdTickets.IsEnabled = false;
				_current.lbCajaCerrada.Visibility = System.Windows.Visibility.Visible;

				_current.lbVersionDemo1.Visibility = System.Windows.Visibility.Collapsed;
				_current.lbVersionDemo2.Visibility = System.Windows.Visibility.Collapsed;

				_current.btnTickets.IsEnabled = false;
				_current.grdEmpleados.IsEnabled = false;

				return 0;
			}
		}

		#region Commands

		/// <summary>
		/// Attaches every routed command to the view. The fast-payment binding supplies only a
		/// can-execute handler. The fast payments themselves run from the click handlers wired up
		/// in Content.
		/// </summary>
		private void InitCommandBinding()
		{
			var fastTicketPagoCommand = new CommandBinding(TpvCommands.FastTicketPago, null, FastTicketCanExcecuteHandler);
			Content.CommandBindings.Add(fastTicketPagoCommand);

			var ticketPagoCommand = new CommandBinding(TpvCommands.TicketPago, TicketPagoCommandHandler, TicketPagoCanExecuteHandler);
			Content.CommandBindings.Add(ticketPagoCommand);

			var ticketCancelCommand = new CommandBinding(TpvCommands.TicketCancel, TicketCancelCommandHandler, TicketCancelCanExecuteHandler);
			Content.CommandBindings.Add(ticketCancelCommand);

			var searchInDiary = new CommandBinding(TpvCommands.SearchInDiary, SearchInDiaryCommandHandler, SearchInDiaryCanExecuteHandler);
			Content.CommandBindings.Add(searchInDiary);

			var ticketsHistory = new CommandBinding(TpvCommands.TicketsHistory, TicketsHistoryCommandHandler, TicketsHitoryCanExecuteHandler);
			Content.CommandBindings.Add(ticketsHistory);

			var ticketDescuento = new CommandBinding(TpvCommands.TicketDescuento, TicketDescuentoCommandHandler, TicketDescuentoCanExecuteHandler);
			Content.CommandBindings.Add(ticketDescuento);

			var newEle = new CommandBinding(EditCommands.NewElement, NewElementCommandHandler, NewElementCanExcecuteHandler);
			Content.CommandBindings.Add(newEle);

			var pendientes = new CommandBinding(TpvCommands.ShowBonosPendientes, ShowBonosPendientesCommandHandler, ShowBonosPendientesCanExcecuteHandler);
			Content.CommandBindings.Add(pendientes);

			var cajon = new CommandBinding(TpvCommands.OpenCashDrawer, OpenCashDrawerCommandHandler, OpenCashDrawerCanExecuteHandler);
			Content.CommandBindings.Add(cajon);
		}

		private static void OpenCashDrawerCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			// When the drawer needs an employee, it opens only after one is chosen, and the choice
			// is then cleared. Otherwise it opens with _emplKey, which the other handlers reset
			// after use, so it is normally null here.
			if (Parameters.Default.ActivarEmpleadoCajonVentas)
			{
				_emplKey = MostarSeleccionEmpleados(_emplKey, Parameters.Default.ActivarPasswordCajonVentas);

				if (_emplKey != null)
				{
					Print.AbrirCajon(TicketManager.Current.CurrentTicket?.TicketID, TipoAperturaCajon.APeticionDesdePantallaVentas, _emplKey);

					_emplKey = null;
				}
			}
			else
				Print.AbrirCajon(TicketManager.Current.CurrentTicket?.TicketID, TipoAperturaCajon.APeticionDesdePantallaVentas, _emplKey);
		}

		private static void OpenCashDrawerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			// Passes a null key to the history lookup, unlike the other lookups, which pass
			// CajaManager.Current.Key.
			var hist = Service.Venta.GetUltimoCajaHistorico(null);
			e.CanExecute = hist != null && !hist.FechaCierre.HasValue;
		}

		/// <summary>
		/// Settles the whole pending amount with one payment of the given type and no change, then
		/// closes the ticket. For example, a pending total of 25.50 becomes one payment with
		/// Importe 25.50 and Cambio 0. The drawer is then opened as a quick sale.
		/// </summary>
		private void FastTicketPago(int tipoPago)
		{
			if (TicketManager.Current.CurrentTicket == null)
				return;
			if (TicketManager.Current.CurrentTicket.Lineas.Count == 0)
			{
				MessageBoxPridaBex.Show(Localization.TextResources.VENTA_TicketEmpty_Warning, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			var ticket = TicketManager.Current.CurrentTicket;
			var pagos = new List<TicketPagoRow>
			{
				new TicketPagoRow
				{
					TicketID = ticket.TicketID,
					PagoTipoID = tipoPago,
					Importe = ticket.TotalPendientePago,
					Cambio = 0,
					Dato1 = string.Empty,
					Dato2 = string.Empty
				}
			};
			TicketManager.Current.CurrentTicket.Close(pagos);
			// A closed ticket now exists in the session, so the tickets history button can be
			// used.
			_current.btnTickets.IsEnabled = true;

			Print.AbrirCajon(ticket.TicketID, TipoAperturaCajon.VentaRapida);
		}

		private static void FastTicketCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = TicketManager.Current.CurrentTicket != null;
		}

		private void TicketPagoCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			if (TicketManager.Current.CurrentTicket.Lineas.Count == 0)
			{
				MessageBoxPridaBex.Show(Localization.TextResources.VENTA_TicketEmpty_Warning, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The payment flow itself belongs to TicketManager. Afterwards the tickets button
			// follows the open or closed state of the session.
			TicketManager.Current.Pagar();
			var hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
			if (hist != null)
				_current.btnTickets.IsEnabled = !hist.FechaCierre.HasValue;
		}

		private static void TicketPagoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = TicketManager.Current.CurrentTicket != null;
		}

		private void TicketCancelCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteTicket, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
			{
				// The cancelling employee is the one selected in the employee list. If none is
				// selected, it is the last employee returned by the service whose security profile
				// ID equals 1. If none matches, the key keeps its default ID.
				var empleadoKey = new EmpleadoRowKey();
				if (_current.lstEmpleados.SelectedItem != null)
					empleadoKey.EmpleadoID = ((EmpleadoRow)_current.lstEmpleados.SelectedItem).EmpleadoID;
				else
				{
					foreach (var empleado in Service.Centro.GetEmpleados())
					{
						if (empleado.PerfilSeguridadID.Equals(1))
							empleadoKey.EmpleadoID = empleado.EmpleadoID;
					}
				}
				TicketManager.Current.CurrentTicket.Cancel(empleadoKey);
				_current.btnTickets.IsEnabled = true;
				var panelLineas = _current.tbiLineasTicket;
				panelLineas.Focus();
			}
		}

		private void TicketCancelCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = TicketManager.Current.CurrentTicket != null;
		}

		private static void SearchInDiaryCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			TicketManager.Current.SelectCita();
		}

		private void SearchInDiaryCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			// Uses the cached _hist, so the result reflects the session state at the last init or
			// activation.
			e.CanExecute = _hist != null && !_hist.FechaCierre.HasValue;
		}

		private static void TicketsHistoryCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			TicketManager.Current.HistorialTickets();
		}

		private void TicketsHitoryCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
			e.CanExecute = _hist != null;
		}

		private static void TicketDescuentoCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			TicketManager.Current.DescuentoGeneral();
		}

		private void TicketDescuentoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			// Needs a signed-in user who holds the discount permission, plus a current ticket.
			e.CanExecute = (Security.Current != null && Security.IsUserAllowTo(SecurityPermission.Descuentos)) && (TicketManager.Current.CurrentTicket != null);
		}

		/// <summary>
		/// For a generic client, the original client is remembered in _cliente and the inline name
		/// boxes are opened so a real client can be created for this ticket. For any other client,
		/// the client screen is opened with its ID.
		/// </summary>
		protected virtual void NewElementCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			var ticket = TicketManager.Current.CurrentTicket;
			if (ticket == null)
				return;
			if (ticket.Cliente.IsClienteVarios)
			{
				_cliente = ticket.Cliente;
				TicketManager.Current.EditTicket(ticket);
				InitNewCliente();
			}
			else
			{
				var dic = new Dictionary<string, object>();
				dic.Add("clienteID", TicketManager.Current.CurrentTicket.Cliente.ClienteID);

				PantallaController.Show(typeof(ClienteController), dic);
			}
		}

		private void InitNewCliente()
		{
			_current.txtNombreDest.Visibility = System.Windows.Visibility.Visible;
			_current.txtApellidosDest.Visibility = System.Windows.Visibility.Visible;
			_current.txtNombreDest.Focus();

			// Any earlier subscription is removed first, so each handler is subscribed at most once.
			this.EndNewCliente();
			_current.txtNombreDest.LostFocus += new RoutedEventHandler(this.TxtNombreDestLostFocus);
			_current.txtApellidosDest.LostFocus += new RoutedEventHandler(this.TxtApellidosDestLostFocus);
		}

		/// <summary>
		/// Removing a new delegate works because delegates compare equal when they share the same
		/// target and method.
		/// </summary>
		private void EndNewCliente()
		{
			_current.txtNombreDest.LostFocus -= new RoutedEventHandler(this.TxtNombreDestLostFocus);
			_current.txtApellidosDest.LostFocus -= new RoutedEventHandler(this.TxtApellidosDestLostFocus);
		}

		private void NewElementCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = TicketManager.Current.CurrentTicket != null;
		}

		protected virtual void ShowBonosPendientesCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			// Reads the ticket from the client panel's collection view, not from
			// TicketManager.Current.CurrentTicket.
			var collectionView = _current.grdDatosCliente.DataContext as ListCollectionView;
			if (collectionView == null)
				return;
			var ticket = collectionView.CurrentItem as TicketItem;
			if (ticket != null)
			{
				var w = new ClienteServiciosPendientes(ticket.Cliente.ClienteID);
				w.CustomShowDialog();
			}
		}

		private static void ShowBonosPendientesCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only when the current ticket has at least one session.
			e.CanExecute = TicketManager.Current.CurrentTicket != null && TicketManager.Current.CurrentTicket.NumSesiones > 0;
		}

		/// <summary>
		/// An empty name cancels creation: the ticket goes back to the remembered generic client,
		/// the client it had before this step is deleted if its ID is not empty, and the focus
		/// handlers are removed. With a name, a ticket whose client ID is still empty gets a new
		/// active client with zero balance and points, and the sex of the remembered client. An
		/// existing client is renamed through a generic column update instead.
		/// </summary>
		private void TxtNombreDestLostFocus(object sender, RoutedEventArgs e)
		{
			var ticket = TicketManager.Current.CurrentTicket;
			if (ticket == null)
				return;
			if (string.IsNullOrEmpty(_current.txtNombreDest.Text))
			{
				var clienteID = new ClienteRowKey { ClienteID = ticket.Cliente.ClienteID };
				TicketManager.Current.EditTicket(ticket, _cliente);
				if (!clienteID.ClienteID.Equals(Guid.Empty))
					Service.Venta.DeleteCliente(clienteID);
				this.EndNewCliente();
			}
			else
			{
				if (ticket.Cliente.ClienteID.Equals(Guid.Empty))
				{
					var cliente = new Cliente
					{
						Nombre = _current.txtNombreDest.Text,
						Apellidos = string.Empty,
						SexoMujer = _cliente.SexoMujer,
						Saldo = 0,
						Puntos = 0,
						Activo = true,
						FacebookLinked = false,
						TwitterLinked = false,
						FechaCreacion = DateTime.Now
					};
					Service.Venta.AddCliente(cliente, out ClienteRowKey ckey);
					TicketManager.Current.EditTicket(ticket, cliente);
				}
				else
				{
					ticket.Cliente.Nombre = _current.txtNombreDest.Text;
					Service.Common.Update("Cliente", "nombre", ticket.Cliente.Nombre, "clienteID", ticket.Cliente.ClienteID);
					TicketManager.Current.EditTicket(ticket, ticket.Cliente);
				}
			}
		}

		/// <summary>
		/// Saves the surname straight to the current ticket's client by its ID, then refreshes the
		/// ticket. The handlers stay subscribed.
		/// </summary>
		private void TxtApellidosDestLostFocus(object sender, RoutedEventArgs e)
		{
			var ticket = TicketManager.Current.CurrentTicket;
			if (ticket == null)
				return;
			ticket.Cliente.Apellidos = _current.txtApellidosDest.Text;
			Service.Common.Update("Cliente", "apellidos", ticket.Cliente.Apellidos, "clienteID", ticket.Cliente.ClienteID);
			TicketManager.Current.EditTicket(ticket, ticket.Cliente);
		}

		#endregion

		private void LstProductoMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Reacts only when the clicked element is exactly a Rectangle. GetType comparison
			// excludes derived types, so clicks on other parts of the list are ignored.
			if (TicketManager.Current.CurrentTicket == null || e.OriginalSource.GetType() != typeof(System.Windows.Shapes.Rectangle))
				return;
			var itemSearchResult = _current.lstProducto.SelectedItem as ItemSearchResult;
			// Compensation tickets do not take new lines from the product list.
			if (itemSearchResult != null && !TicketManager.Current.CurrentTicket.Compensacion)
				this.AddLine(itemSearchResult.ItemID);
		}

		/// <summary>
		/// Updates the side tabs and client controls whenever the current ticket changes. If the
		/// ticket has pending services, bono service lines or sessions, the bono and history tabs
		/// are shown and the method returns early, so the client button keeps its previous tooltip
		/// and image.
		/// </summary>
		private void TicketsCurrentChanged(object sender, EventArgs e)
		{
			if (TicketManager.Current.CurrentTicket != null &&
				(TicketManager.Current.CurrentTicket.ServiciosPendientes.Count > 0 ||
				!TicketManager.Current.CurrentTicket.LineasServiciosBonos.IsEmpty ||
				TicketManager.Current.CurrentTicket.NumSesiones > 0))
			{
				_current.tbiBonos.Visibility = System.Windows.Visibility.Visible;
				_current.tbiTickets.Visibility = System.Windows.Visibility.Visible;
				this.LoadLastTenTickets();
				return;
			}

			// Before the bono tab is hidden, focus moves to the lines tab if the bono tab is
			// selected, so a hidden tab is not left selected.
			if (_current.tbiBonos.IsSelected)
			{
				var panelLineas = _current.tbiLineasTicket;
				panelLineas.Focus();
			}
			_current.tbiTickets.Visibility = System.Windows.Visibility.Hidden;
			_current.tbiBonos.Visibility = System.Windows.Visibility.Hidden;

			// Generic clients and clients with an empty ID get the "new client" button. Only the
			// empty-ID case shows the name boxes, and that branch returns before the final step
			// hides them.
			if (TicketManager.Current.CurrentTicket != null && (TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) || TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosMujer) || (TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Guid.Empty))))
			{
				_current.tbiTickets.Visibility = System.Windows.Visibility.Hidden;

				_current.btnNewClient.ToolTip = "Nuevo Cliente";
				_current.btnNewClientImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"IMGS\Iconos\IconoNuevo.png", UriKind.Relative));
				_current.lbNombreDest.Margin = new Thickness(_current.lbNombreDest.Margin.Left, _current.lbNombreDest.Margin.Top, 59, _current.lbNombreDest.Margin.Bottom);
				if (_current.tbiTickets.IsSelected)
				{
					var panelLineas = _current.tbiLineasTicket;
					panelLineas.Focus();
				}
				if (TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Guid.Empty))
				{
					_current.txtNombreDest.Visibility = System.Windows.Visibility.Visible;
					_current.txtApellidosDest.Visibility = System.Windows.Visibility.Visible;
					return;
				}
			}
			else
			{
				// Only identified clients get the history tab, and LoadLastTenTickets may collapse
				// it again when the client has no tickets.
				if (TicketManager.Current.CurrentTicket != null)
					if (!TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) && !TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosMujer) && !TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Guid.Empty))
					{
						_current.tbiTickets.Visibility = System.Windows.Visibility.Visible;
						this.LoadLastTenTickets();
					}

				_current.btnNewClient.ToolTip = "Ver Cliente";
				_current.btnNewClientImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"IMGS\Iconos\Security_Card.png", UriKind.Relative));
				_current.lbNombreDest.Margin = new Thickness(_current.lbNombreDest.Margin.Left, _current.lbNombreDest.Margin.Top, 59, _current.lbNombreDest.Margin.Bottom);
			}

			_current.txtNombreDest.Visibility = System.Windows.Visibility.Hidden;
			_current.txtApellidosDest.Visibility = System.Windows.Visibility.Hidden;
		}

		private void MiTarjetaClick(object sender, RoutedEventArgs e)
		{
			this.FastTicketPago((int)TipoPago.Tarjeta);
		}

		private void MiEfectivoClick(object sender, RoutedEventArgs e)
		{
			this.FastTicketPago((int)TipoPago.Efectivo);
		}

		private void SbtnCierreRapidoTicketClick(object sender, RoutedEventArgs e)
		{
			// The quick-close button pays in cash, the same as the cash menu item.
			this.FastTicketPago((int)TipoPago.Efectivo);
		}

		/// <summary>
		/// With no current ticket, the lookup uses a default client key. The history tab ends up
		/// collapsed when no tickets come back.
		/// </summary>
		private void LoadLastTenTickets()
		{
			_current.lsvLastTickets.ItemsSource = null;
			_tickets.Clear();
			var clienteID = new ClienteRowKey();
			if (TicketManager.Current.CurrentTicket != null)
				clienteID.ClienteID = TicketManager.Current.CurrentTicket.Cliente.ClienteID;
			_tickets = Service.VentaHistory.GetLastTenTickets(null, clienteID);
			_current.tbiTickets.Visibility = _tickets.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
			_current.lsvLastTickets.ItemsSource = _tickets;
		}

		private void OnClickEvent(object sender, RoutedEventArgs e)
		{
			var btn = e.OriginalSource as Button;
			if (btn == null)
				return;

			// Pending-service buttons carry the item ID in Tag as a boxed long. Unboxing needs
			// that exact type, just as the line and ticket buttons below need a boxed int.
			if (btn.DataContext is ClienteServicioPendienteItem)
			{
				if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionAddServicioBono, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
				{
					var itemID = (long)btn.Tag;
					this.AddLine(itemID, 1);
				}
			}
			else
			{
				if (btn.DataContext is TicketItemLine)
				{
					var userIsAllowed = true;
					// Every line button except the comment button requires a signed-in user who is
					// a manager or supervisor, or an employee or cash-control employee holding the
					// modify-employee permission. For example, a plain employee without that
					// permission gets the no-privileges message.
					if (!btn.Name.Equals("btnAddCommentToTicketCell"))
						if ((Security.Current != null)
							&& ((Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente) || (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado)
							|| ((Security.Current.PerfilSeguridadID == (int)SecurityProfile.Empleado) && Security.IsUserAllowTo(SecurityPermission.ModificarEmpleado))
							|| ((Security.Current.PerfilSeguridadID == (int)SecurityProfile.EmpleadoControlCaja) && Security.IsUserAllowTo(SecurityPermission.ModificarEmpleado))))
							userIsAllowed = true;
						else userIsAllowed = false;

					if (userIsAllowed)
					{
						if (btn.Name.Equals("btnDeleteTicketLinea"))
						{
							// Lines cannot be deleted from compensation tickets.
							if (!TicketManager.Current.CurrentTicket.Compensacion)
							{
								if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteTicketLinea, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
								{
									var ticketLineaID = (int)btn.Tag;
									TicketManager.Current.CurrentTicket.DeleteLinea(ticketLineaID);
								}
							}
							else
								MessageBoxPridaBex.Show(Localization.TextResources.ErrorDeleteTicketLineaCompensacion, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
						else if (btn.Name.Equals("btnAddCommentToTicketCell"))
						{
							// Comments are refused for the two generic clients.
							if (TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosHombre) || TicketManager.Current.CurrentTicket.Cliente.ClienteID.Equals(Const.ClienteVariosMujer))
								MessageBoxPridaBex.Show(Localization.TextResources.ErrorComentarioCliente, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							else
							{
								ListCollectionView collectionView1 = _current.grdDatosCliente.DataContext as ListCollectionView;
								if (collectionView1 != null)
								{
									var item = collectionView1.CurrentItem;
									var w = new TicketComentario((int)btn.Tag, false);
									w.CustomShowDialog();
								}
							}
						}
						else if (btn.Name.Equals("btnChangeEmployee"))
						{
							var ticketLineaID = (int)btn.Tag;
							this.BtnChangeEmployee(ticketLineaID);
						}
						else
						{
							// Any other line button removes the bono link from a line that has
							// one. On a non-compensation ticket whose service has ActivarGenerico
							// set, a price dialog is shown first. Only an explicit false result
							// stops the removal, so a null result still lets it continue.
							if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteServicioBono, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
							{
								var ticketLineaID = (int)btn.Tag;

								var ticketItemLine = TicketManager.Current.CurrentTicket.Lineas.Where(l => l.TicketLineaID == ticketLineaID).FirstOrDefault();
								if (ticketItemLine != null)
									if (ticketItemLine.ClienteServicioBonoID != null)
									{
										if ((!TicketManager.Current.CurrentTicket.Compensacion) && ticketItemLine.ServicioRow.ActivarGenerico)
										{
											PrecioVenta w = new PrecioVenta(null, ticketItemLine.ServicioRow);
											w.CustomShowDialog();
											if (w.DialogResult.HasValue)
												if (!w.DialogResult.Value)
													return;
										}
										ticketItemLine.ClienteServicioBonoID = null;
									}
							}
						}
					}
					else
						MessageBoxPridaBex.Show(Localization.TextResources.NoPrivileges, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				else if (btn.DataContext is TicketRow)
				{
					// "ViewTicket" shows the past ticket. Any other ticket-row button copies that
					// ticket's lines into the current ticket.
					if (btn.Name.Equals("ViewTicket"))
					{
						var ticketID = (int)btn.Tag;

						var tikcetCliente = new TicketCliente(new TicketRowKey { TicketID = ticketID });
						tikcetCliente.CustomShowDialog();
					}
					else
					{
						if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionCloneTicket, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
						{
							var ticketID = (int)btn.Tag;
							var ticketKey = new TicketRowKey { TicketID = ticketID };
							var ticket = Service.Venta.GetTicket(ticketKey);
							// Copied lines keep the past ticket's employee, not the current
							// employee.
							var empleadoKey = new EmpleadoRowKey { EmpleadoID = ticket.EmpleadoID };

							foreach (var linea in ticket.Lineas)
							{
								var visible = true;
								// Product, service and bono are checked in that order, so if a
								// line carries more than one, the last non-null ID is the one
								// added. A line whose item was deleted from the catalog is
								// skipped.
								long? idProserBono = 0;

								if (linea.ProductoID != null)
								{
									idProserBono = linea.ProductoID;
									var productoKey = new ProductoRowKey { ProductoID = (long)idProserBono };
									var producto = Service.Catalogo.GetProducto(productoKey);
									if (producto.Eliminado)
										visible = false;
								}

								if (linea.ServicioID != null)
								{
									idProserBono = linea.ServicioID;
									var servicioKey = new ServicioRowKey { ServicioID = (long)idProserBono };
									var servicio = Service.Catalogo.GetServicio(servicioKey);
									if (servicio.Eliminado)
										visible = false;
								}

								if (linea.BonoID != null)
								{
									idProserBono = linea.BonoID;
									var bonoKey = new BonoRowKey { BonoID = (long)idProserBono };
									var bono = Service.Catalogo.GetBono(bonoKey);
									if (bono.Eliminado)
										visible = false;
								}
								// A 100 percent discount is reset to 0 on the copy, so the copied
								// line is charged in full.
								if (linea.Descuento == 100)
									linea.Descuento = 0;
								if (visible)
									TicketManager.Current.CurrentTicket.AddLinea((long)idProserBono, linea.Cantidad, linea, empleadoKey);
							}

							TicketManager.Current.CurrentTicket.DescuentoGeneral = ticket.DescuentoGeneral;

							// Switches the info tabs back to the first tab once the copy is done.
							_current.tbcTicketInfo.SelectedIndex = 0;
						}
					}
				}
			}
		}

		private void BtnChangeEmployee(int ticketLineaID)
		{
			var ticketItemLine = TicketManager.Current.CurrentTicket.Lineas.Where(l => l.TicketLineaID == ticketLineaID).FirstOrDefault();
			if (ticketItemLine == null)
				return;

			// Services that use two employees open the double-selection dialog with the line.
			// Other lines get a single choice, applied with null as the second employee, and only
			// when the dialog returns true.
			if (ticketItemLine.IsServiceWithTwoEmployee)
			{
				var seleccionEmpleadoDoble = new SeleccionEmpleadoDoble(ticketItemLine);
				seleccionEmpleadoDoble.CustomShowDialog();
			}
			else
			{
				SeleccionEmpleado seleccionEmpleados = new SeleccionEmpleado(false);
				var resultado = seleccionEmpleados.CustomShowDialog();
				if (resultado.HasValue && resultado.Value)
					ticketItemLine.ChangeEmployees(seleccionEmpleados.SeleccionEmpleadoViewModel.SelectedEmpleado, null);
			}
		}

		private static void BtnNuevoTicketClick(object sender, RoutedEventArgs e)
		{
			// With employee mode on and more than one employee, a choice is required, and
			// cancelling creates no ticket. With one or no employees, or with the mode off, the
			// ticket is added straight away.
			if (Parameters.Default.ActivarEmpleado)
			{
				if (TicketManager.Current.EmpleadoManager.View.Count > 1)
				{
					_emplKey = MostarSeleccionEmpleados(_emplKey, Parameters.Default.ActivarPasswordVentas);

					if (_emplKey != null)
					{
						TicketManager.Current.EmpleadoManager.MoveCurrentTo(_emplKey);
						TicketManager.Current.AddTicketHombre();

						_emplKey = null;
					}
				}
				else
					TicketManager.Current.AddTicketHombre();
			}
			else
				TicketManager.Current.AddTicketHombre();
		}

		private static void BtnNuevaTicketaClick(object sender, RoutedEventArgs e)
		{
			// Same employee rule as BtnNuevoTicketClick, but adds the other kind of ticket through
			// AddTicketMujer.
			if (Parameters.Default.ActivarEmpleado)
			{
				if (TicketManager.Current.EmpleadoManager.View.Count > 1)
				{
					_emplKey = MostarSeleccionEmpleados(_emplKey, Parameters.Default.ActivarPasswordVentas);

					if (_emplKey != null)
					{
						TicketManager.Current.EmpleadoManager.MoveCurrentTo(_emplKey);
						TicketManager.Current.AddTicketMujer();

						_emplKey = null;
					}
				}
				else
					TicketManager.Current.AddTicketMujer();
			}
			else
				TicketManager.Current.AddTicketMujer();
		}
	}
}
