/*
 * Shows four fixed price tiers (tarifas 1 to 4) for one catalogue row and saves each change to the
 * catalogue service as soon as it happens. LoadTarifas stores the row in TarifaItem, resets every
 * tier to the row's base price and then fills in the tiers already saved for it. Each tier's
 * checkbox turns the tier on or off. Checking it saves the base price as a new tier, and
 * unchecking it deletes the saved tier. Leaving a checked tier's field saves the edited value
 * through UpdateItemTarifa, which updates the existing tier or adds a new one.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Lógica de interacción para TarifasControl.xaml
    /// </summary>
    public partial class TarifasControl : UserControl
    {
		/// <summary>
		/// Chooses which row type TarifaItem is cast to in every ID and price lookup. It is set to
		/// Producto here, so TarifaItem is read as a ProductoRow.
		/// </summary>
		private TipoElemento tipo = TipoElemento.Producto;

		/// <summary>
		/// The row being edited. GetPvp, UpdateItemTarifa and DeleteItemTarifa all read its ID and
		/// base price, so LoadTarifas must run before any field or checkbox event fires, or the
		/// casts yield null and the member access throws.
		/// </summary>
		public object TarifaItem { get; set; }

        public TarifasControl()
        {
            InitializeComponent();

			// Runs after InitializeComponent because the named fields and checkboxes it wires up
			// exist only once the XAML is loaded.
			OnInit();
        }

		private void OnInit()
		{
			txtTarifa1.LostFocus += TxtTarifa1_LostFocus;
			txtTarifa2.LostFocus += TxtTarifa2_LostFocus;
			txtTarifa3.LostFocus += TxtTarifa3_LostFocus;
			txtTarifa4.LostFocus += TxtTarifa4_LostFocus;

			cbTarifa1.Click += CbTarifa1_Click;
			cbTarifa2.Click += CbTarifa2_Click;
			cbTarifa3.Click += CbTarifa3_Click;
			cbTarifa4.Click += CbTarifa4_Click;

			// The warning label is shown only when the TarifasActivas setting is false; the tier
			// controls stay enabled either way.
			if (Parameters.Default.TarifasActivas)
				lblTarifasDesactivadas.Visibility = System.Windows.Visibility.Hidden;
			else
				lblTarifasDesactivadas.Visibility = System.Windows.Visibility.Visible;

			selectHoursWeek.Tarifa = 0;
		}

		/// <summary>
		/// Carga la tarifa del elemento de entrada para que el usuario pueda editarlo en un momento determinado
		/// </summary>
		/// <param name="elemento">Elemento al que vamos a asignar la tarifa</param>
		internal void LoadTarifas(object elemento)
		{
			TarifaItem = elemento;

			// The key is filled with the ID of whichever row type tipo names. The direct casts
			// throw InvalidCastException if the element is of another type.
			ItemRowKey itkey = new ItemRowKey();
			TipoElemento pos = tipo;

			switch (pos)
			{
				case TipoElemento.Producto:
					itkey.ItemID = ((ProductoRow)TarifaItem).ProductoID;
					break;
				case TipoElemento.Servicio:
					itkey.ItemID = ((ServicioRow)TarifaItem).ServicioID;
					break;
				case TipoElemento.Bono:
					itkey.ItemID = ((BonoRow)TarifaItem).BonoID;
					break;
				default:
					break;
			}

			var tarifas = Service.Catalogo.GetTarifasByItem(itkey);

			// Resetting first clears checks and values left over from a previously loaded item, so
			// only this item's saved tiers end up checked.
			ResetTarifas();

			// Example: base price 10 with a saved tier 2 at 8. Tier 2 shows 8, is checked and has
			// its base-price label hidden, while tiers 1, 3 and 4 show 10 with the label visible.
			foreach (var itemTarifa in tarifas)
			{
				// Saved tiers whose TarifaID is not 1 to 4 have no control and are skipped.
				switch (itemTarifa.TarifaID)
				{
					case 1:
						txtTarifa1.Value = itemTarifa.Pvp;
						tbTarifa1.Visibility = System.Windows.Visibility.Hidden;
						cbTarifa1.IsChecked = true;
						break;

					case 2:
						txtTarifa2.Value = itemTarifa.Pvp;
						tbTarifa2.Visibility = System.Windows.Visibility.Hidden;
						cbTarifa2.IsChecked = true;
						break;

					case 3:
						txtTarifa3.Value = itemTarifa.Pvp;
						tbTarifa3.Visibility = System.Windows.Visibility.Hidden;
						cbTarifa3.IsChecked = true;
						break;

					case 4:
						txtTarifa4.Value = itemTarifa.Pvp;
						tbTarifa4.Visibility = System.Windows.Visibility.Hidden;
						cbTarifa4.IsChecked = true;
						break;
				}
			}
		}

		private void ResetTarifas()
		{
			var currentPvp = GetPvp();

			txtTarifa1.Value = currentPvp;
			// The label shows the base price formatted as currency for the current culture,
			// followed by the localized PVP suffix. It tells the user what an unchecked tier falls
			// back to.
			tbTarifa1.Text = $"{currentPvp.ToString("c")}{TextResources.PVPParentesis}";
			tbTarifa1.Visibility = System.Windows.Visibility.Visible;
			cbTarifa1.IsChecked = false;

			txtTarifa2.Value = currentPvp;
			tbTarifa2.Text = $"{currentPvp.ToString("c")}{TextResources.PVPParentesis}";
			tbTarifa2.Visibility = System.Windows.Visibility.Visible;
			cbTarifa2.IsChecked = false;

			txtTarifa3.Value = currentPvp;
			tbTarifa3.Text = $"{currentPvp.ToString("c")}{TextResources.PVPParentesis}";
			tbTarifa3.Visibility = System.Windows.Visibility.Visible;
			cbTarifa3.IsChecked = false;

			txtTarifa4.Value = currentPvp;
			tbTarifa4.Text = $"{currentPvp.ToString("c")}{TextResources.PVPParentesis}";
			tbTarifa4.Visibility = System.Windows.Visibility.Visible;
			cbTarifa4.IsChecked = false;
		}

		/// <summary>
		/// Each checked price is saved as soon as its field loses focus, with no separate save step.
		/// </summary>
		private void TxtTarifa1_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (cbTarifa1.IsChecked == true)
				UpdateItemTarifa(1, txtTarifa1.Value);
		}

		/// <summary>
		/// Same rule as tier 1: an unchecked tier is never saved, whatever the field holds.
		/// </summary>
		private void TxtTarifa2_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (cbTarifa2.IsChecked == true)
				UpdateItemTarifa(2, txtTarifa2.Value);
		}

		private void TxtTarifa3_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (cbTarifa3.IsChecked == true)
				UpdateItemTarifa(3, txtTarifa3.Value);
		}

		private void TxtTarifa4_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (cbTarifa4.IsChecked == true)
				UpdateItemTarifa(4, txtTarifa4.Value);
		}

		/// <summary>
		/// Upserts one tier for the current item. It looks up the existing row by item and tier,
		/// inserts a new ItemTarifaRow if there is none, and otherwise overwrites only its pvp
		/// column through the generic update service.
		/// </summary>
		private void UpdateItemTarifa(int tarifaID, decimal value)
		{
			long ID = 0;
			TipoElemento pos = tipo;

			switch (pos)
			{
				case TipoElemento.Producto:
					ID = (TarifaItem as ProductoRow).ProductoID;
					break;
				case TipoElemento.Servicio:
					ID = (TarifaItem as ServicioRow).ServicioID;
					break;
				case TipoElemento.Bono:
					ID = (TarifaItem as BonoRow).BonoID;
					break;
				default:
					break;
			}

			// An ID of 0 means the item has no usable key, so nothing is written.
			if (!ID.Equals(0))
			{
				ItemRowKey itemRow = new ItemRowKey();
				itemRow.ItemID = ID;
				TarifaRowKey tarifaRow = new TarifaRowKey();
				tarifaRow.TarifaID = tarifaID;

				var row = Service.Catalogo.GetTarifaByItemAndTarifa(itemRow, tarifaRow);

				if (row == null)
				{
					row = new ItemTarifaRow();
					row.ItemID = itemRow.ItemID;
					row.TarifaID = tarifaRow.TarifaID;
					row.Pvp = value;
					// A fresh key is passed to AddItemTarifa together with the new row.
					var rowKey = new ItemTarifaRowKey();

					Service.Catalogo.AddItemTarifa(row, rowKey);
				}
				else
				{
					// Updates by itemTarifaID, so only the matching row changes.
					Service.Common.Update("ItemTarifa", "pvp", value, "itemTarifaID", row.ItemTarifaID);
				}
			}
		}

		/// <summary>
		/// Click fires after the checkbox has toggled, so IsChecked already holds the new state.
		/// False means the user just unchecked the tier.
		/// </summary>
		private void CbTarifa1_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!cbTarifa1.IsChecked.Value)
			{
				tbTarifa1.Visibility = System.Windows.Visibility.Visible;
				DeleteItemTarifa(1);
			}
			else
			{
				// A newly checked tier starts at the base price. It is saved right away, so it
				// exists even if the field never gets focus.
				var pvp = GetPvp();

				tbTarifa1.Visibility = System.Windows.Visibility.Hidden;
				txtTarifa1.Value = pvp;
				UpdateItemTarifa(1, pvp);
			}
		}

		private void CbTarifa2_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!cbTarifa2.IsChecked.Value)
			{
				tbTarifa2.Visibility = System.Windows.Visibility.Visible;
				DeleteItemTarifa(2);
			}
			else
			{
				var pvp = GetPvp();

				tbTarifa2.Visibility = System.Windows.Visibility.Hidden;
				txtTarifa2.Value = pvp;
				UpdateItemTarifa(2, pvp);
			}
		}

		private void CbTarifa3_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!cbTarifa3.IsChecked.Value)
			{
				tbTarifa3.Visibility = System.Windows.Visibility.Visible;
				DeleteItemTarifa(3);
			}
			else
			{
				var pvp = GetPvp();

				tbTarifa3.Visibility = System.Windows.Visibility.Hidden;
				txtTarifa3.Value = pvp;
				UpdateItemTarifa(3, pvp);
			}
		}

		private void CbTarifa4_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!cbTarifa4.IsChecked.Value)
			{
				tbTarifa4.Visibility = System.Windows.Visibility.Visible;
				DeleteItemTarifa(4);
			}
			else
			{
				var pvp = GetPvp();

				tbTarifa4.Visibility = System.Windows.Visibility.Hidden;
				txtTarifa4.Value = pvp;
				UpdateItemTarifa(4, pvp);
			}
		}

		/// <summary>
		/// Removes the saved tier for the current item if one exists. If no row matches the item
		/// and tier, nothing is deleted.
		/// </summary>
		private void DeleteItemTarifa(int tarifaID)
		{
			decimal? pvp = 0;
			long ID = 0;
			TipoElemento pos = tipo;

			switch (pos)
			{
				case TipoElemento.Producto:
					var producto = TarifaItem as ProductoRow;
					ID = producto.ProductoID;
					pvp = producto.Pvp;
					break;
				case TipoElemento.Servicio:
					var servicio = TarifaItem as ServicioRow;
					ID = servicio.ServicioID;
					pvp = servicio.Pvp;
					break;
				case TipoElemento.Bono:
					var bono = TarifaItem as BonoRow;
					ID = bono.BonoID;
					pvp = bono.Pvp;
					break;
				default:
					break;
			}

			if (!pvp.Equals(0))
			{
				ItemRowKey itemRow = new ItemRowKey();
				itemRow.ItemID = ID;
				TarifaRowKey tarifaRow = new TarifaRowKey();
				tarifaRow.TarifaID = tarifaID;

				var row = Service.Catalogo.GetTarifaByItemAndTarifa(itemRow, tarifaRow);

				if (row != null)
				{
					ItemTarifaRowKey tarifaKey = new ItemTarifaRowKey();
					tarifaKey.ItemTarifaID = row.ItemTarifaID;

					Service.Catalogo.DeleteItemTarifa(tarifaKey);
				}
			}
		}

		/// <summary>
		/// Returns the current row's base price, or 0 if tipo matches no case. The final .Value
		/// throws InvalidOperationException when the row's Pvp is null.
		/// </summary>
		private decimal GetPvp()
		{
			decimal? pvp = 0;
			TipoElemento pos = tipo;

			switch (pos)
			{
				case TipoElemento.Producto:
					var producto = TarifaItem as ProductoRow;
					pvp = producto.Pvp;
					break;
				case TipoElemento.Servicio:
					var servicio = TarifaItem as ServicioRow;
					pvp = servicio.Pvp;
					break;
				case TipoElemento.Bono:
					var bono = TarifaItem as BonoRow;
					pvp = bono.Pvp;
					break;
				default:
					break;
			}

			return pvp.Value;
		}

		/// <summary>
		/// Kinds of catalogue row this control can price; each maps to its own ID column.
		/// </summary>
		private enum TipoElemento
		{
			Producto,
			Servicio,
			Bono
		}
	}
}
