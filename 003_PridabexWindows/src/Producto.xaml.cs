/*
 * WPF code-behind for a product form that keeps up to four per-product price tiers in step with
 * the catalogue service. Construction fills the purchase and sale tax lists from the system cache,
 * and the controller constructor wires the focus-loss and click handlers for the four tiers.
 * LoadTarifas first sets every tier to the product's base Pvp, then ticks and fills the tiers that
 * already have stored rows. When the user ticks a tier, a row is created or updated at the base
 * Pvp, and unticking deletes the row. Leaving a ticked tier's box saves the edited price. Every
 * save or delete is keyed by the controller's Current product and is skipped while its ProductoID
 * is 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    public partial class Producto
    {
        /// <summary>
        /// Set only by the internal constructor; every tier method reads the product from its
        /// Current property.
        /// </summary>
        private readonly ProductoController _controller;

        /// <summary>
        /// Cleared by tbControl_SelectionChanged when the tab at index 4 is selected; nothing in
        /// this class sets it.
        /// </summary>
        public bool tbIndexChanged = false;

        public Producto()
        {
            InitializeComponent();
            // The cache is initialised before its Impuestos lists are read, so the combo boxes
            // bind to loaded lists.
            Cache.SistemaCache.Init(null);
            cbImpCompra.ItemsSource = Cache.SistemaCache.Impuestos;
            // The sale tax box gets the IVA-only list, while the purchase box gets the full tax
            // list; each then starts on its first entry.
            cbImpVenta.ItemsSource = Cache.SistemaCache.ImpuestosOnlyIVA;
            cbImpVenta.SelectedIndex = 0;
            cbImpCompra.SelectedIndex = 0;

        }


        /// <summary>
        /// Chains to this() so the components and tax lists exist before any tier handler is
        /// attached.
        /// </summary>
        internal Producto(ProductoController controller) : this()
        {
            _controller = controller;

            txtTarifa1.LostFocus += txtTarifa1_LostFocus;
            txtTarifa2.LostFocus += txtTarifa2_LostFocus;
            txtTarifa3.LostFocus += txtTarifa3_LostFocus;
            txtTarifa4.LostFocus += txtTarifa4_LostFocus;

            cbTarifa1.Click += cbTarifa1_Click;
            cbTarifa2.Click += cbTarifa2_Click;
            cbTarifa3.Click += cbTarifa3_Click;
            cbTarifa4.Click += cbTarifa4_Click;
        }

        /// <summary>
        /// Reset runs first, so a tier with no stored row shows unticked at the base Pvp. For
        /// example, if only tiers 2 and 4 are stored, just those are ticked with their stored
        /// prices, and tiers 1 and 3 show the base Pvp. A TarifaID outside 1 to 4 is ignored.
        /// </summary>
        internal void LoadTarifas(ProductoRow producto)
        {
            var filter = new ItemRowKey { ItemID = producto.ProductoID };
            // The lookup uses the passed row's ProductoID, while ResetTarifas takes its defaults
            // from _controller.Current.
            var tarifas = Service.Catalogo.GetTarifasByItem(filter);

            ResetTarifas();
            foreach (var tarifa in tarifas)
            {
                switch (tarifa.TarifaID)
                {
                    case 1:
                        this.txtTarifa1.Value = tarifa.Pvp;
                        this.tbTarifa1.Visibility = System.Windows.Visibility.Visible;
                        // Setting IsChecked from code does not raise Click, so loading never
                        // writes back to the service.
                        this.cbTarifa1.IsChecked = true;
                        break;
                    case 2:
                        this.txtTarifa2.Value = tarifa.Pvp;
                        this.tbTarifa2.Visibility = System.Windows.Visibility.Visible;
                        this.cbTarifa2.IsChecked = true;
                        break;
                    case 3:
                        this.txtTarifa3.Value = tarifa.Pvp;
                        this.tbTarifa3.Visibility = System.Windows.Visibility.Visible;
                        this.cbTarifa3.IsChecked = true;
                        break;
                    case 4:
                        this.txtTarifa4.Value = tarifa.Pvp;
                        this.tbTarifa4.Visibility = System.Windows.Visibility.Visible;
                        this.cbTarifa4.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
        }

        private void ResetTarifas()
        {
            var producto = _controller.Current;

            this.txtTarifa1.Value = producto.Pvp;
            // The label shows the base Pvp in the current culture's currency format followed by a
            // resource suffix. It stays collapsed until the tier is ticked.
            this.tbTarifa1.Text = producto.Pvp.ToString("c") + TextResources.PVPParentesis;
            this.tbTarifa1.Visibility = System.Windows.Visibility.Collapsed;
            this.cbTarifa1.IsChecked = false;

            this.txtTarifa2.Value = producto.Pvp;
            this.tbTarifa2.Text = producto.Pvp.ToString("c") + TextResources.PVPParentesis;
            this.tbTarifa2.Visibility = System.Windows.Visibility.Collapsed;
            this.cbTarifa2.IsChecked = false;

            this.txtTarifa3.Value = producto.Pvp;
            this.tbTarifa3.Text = producto.Pvp.ToString("c") + TextResources.PVPParentesis;
            this.tbTarifa3.Visibility = System.Windows.Visibility.Collapsed;
            this.cbTarifa3.IsChecked = false;

            this.txtTarifa4.Value = producto.Pvp;
            this.tbTarifa4.Text = producto.Pvp.ToString("c") + TextResources.PVPParentesis;
            this.tbTarifa4.Visibility = System.Windows.Visibility.Collapsed;
            this.cbTarifa4.IsChecked = false;


        }

        /// <summary>
        /// Saves on focus loss only while the tier is ticked, and creates the row if none
        /// exists.
        /// </summary>
        private void txtTarifa1_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.cbTarifa1.IsChecked == true) UpdateItemTarifa(1, this.txtTarifa1.Value);
        }

        /// <summary>
        /// Same rule as tier 1: the value is saved only while tier 2 is ticked.
        /// </summary>
        private void txtTarifa2_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.cbTarifa2.IsChecked == true) UpdateItemTarifa(2, this.txtTarifa2.Value);
        }
        private void txtTarifa3_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.cbTarifa3.IsChecked == true) UpdateItemTarifa(3, this.txtTarifa3.Value);
        }
        private void txtTarifa4_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {

            if (this.cbTarifa4.IsChecked == true) UpdateItemTarifa(4, this.txtTarifa4.Value);
        }

        /// <summary>
        /// Looks up the row for this product and tier. If none exists it inserts one, and otherwise
        /// it overwrites only the pvp column of the existing row through the generic Update call.
        /// Nothing is written while ProductoID is 0.
        /// </summary>
        private void UpdateItemTarifa(int tarifaID, decimal value)
        {
            var producto = _controller.Current;

            if (producto.ProductoID.Equals(0L)) return;

            var item = new ItemRowKey { ItemID = producto.ProductoID };
            var tarifa = new TarifaRowKey { TarifaID = tarifaID };
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(item, tarifa);

            if (itemTarifa == null)
            {
                itemTarifa = new ItemTarifaRow
                {
                    ItemID = item.ItemID,
                    TarifaID = tarifa.TarifaID,
                    Pvp = value
                };
                // A fresh key is handed to AddItemTarifa, and its contents are not read
                // afterwards.
                var key = new ItemTarifaRowKey();
                Service.Catalogo.AddItemTarifa(itemTarifa, key);
            }
            else
            {
                // The arguments give the table, the column to set, the new value, then the key
                // column and key value that pick the row.
                Service.Common.Update("ItemTarifa", "pvp", value, "itemTarifaID", itemTarifa.ItemTarifaID);
            }
        }

        /// <summary>
        /// A null IsChecked returns without changes. Unticking hides the label and deletes the
        /// stored row. Ticking shows the label, resets the box to the base Pvp and saves that
        /// price, so a newly enabled tier always starts at the base price.
        /// </summary>
        private void cbTarifa1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!cbTarifa1.IsChecked.HasValue) return;

            if (!cbTarifa1.IsChecked.Value)
            {
                this.tbTarifa1.Visibility = System.Windows.Visibility.Collapsed;
                DeleteItemTarifa(1);
                return;
            }
            var producto = _controller.Current;

            this.tbTarifa1.Visibility = System.Windows.Visibility.Visible;
            this.txtTarifa1.Value = producto.Pvp;
            UpdateItemTarifa(1, producto.Pvp);
        }

        /// <summary>
        /// Same flow as the tier 1 handler, for tier 2.
        /// </summary>
        private void cbTarifa2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!cbTarifa2.IsChecked.HasValue) return;

            if (!cbTarifa2.IsChecked.Value)
            {
                this.tbTarifa2.Visibility = System.Windows.Visibility.Collapsed;
                DeleteItemTarifa(2);
                return;
            }
            var producto = _controller.Current;

            this.tbTarifa2.Visibility = System.Windows.Visibility.Visible;
            this.txtTarifa2.Value = producto.Pvp;
            UpdateItemTarifa(2, producto.Pvp);

        }
        /// <summary>
        /// Same flow as the tier 1 handler, for tier 3.
        /// </summary>
        private void cbTarifa3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!cbTarifa3.IsChecked.HasValue) return;

            if (!cbTarifa3.IsChecked.Value)
            {
                this.tbTarifa3.Visibility = System.Windows.Visibility.Collapsed;
                DeleteItemTarifa(3);
                return;
            }
            var producto = _controller.Current;

            this.tbTarifa3.Visibility = System.Windows.Visibility.Visible;
            this.txtTarifa3.Value = producto.Pvp;
            UpdateItemTarifa(3, producto.Pvp);
        }


        /// <summary>
        /// Same unticked and ticked steps as the tier 1 handler, for tier 4.
        /// </summary>
        private void cbTarifa4_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!cbTarifa4.IsChecked.Value)
            {
                this.tbTarifa4.Visibility = System.Windows.Visibility.Collapsed;
                DeleteItemTarifa(4);
                return;
            }
            var producto = _controller.Current;

            this.tbTarifa4.Visibility = System.Windows.Visibility.Visible;
            this.txtTarifa4.Value = producto.Pvp;
            UpdateItemTarifa(4, producto.Pvp);
        }

        /// <summary>
        /// Does nothing while ProductoID is 0 or when no row exists for this tier. Otherwise it
        /// deletes by the row's own ItemTarifaID.
        /// </summary>
        private void DeleteItemTarifa(int tarifaID)
        {
            var producto = _controller.Current;

            if (producto.ProductoID.Equals(0L)) return;

            var item = new ItemRowKey { ItemID = producto.ProductoID };
            var tarifa = new TarifaRowKey { TarifaID = tarifaID };
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(item, tarifa);
            if (itemTarifa != null)
            {
                var key = new ItemTarifaRowKey { ItemTarifaID = itemTarifa.ItemTarifaID };
                Service.Catalogo.DeleteItemTarifa(key);
            }
        }

        private void chActivarPuntos_Click(object sender, EventArgs e)
        {
            // The points box follows the checkbox, and an unset (null) state counts as unticked.
            txtPuntos.IsEnabled = chActivarPuntos.IsChecked.GetValueOrDefault();
        }

        private void cbActivarComision_Click(object sender, EventArgs e)
        {
            // The commission box follows its checkbox in the same way, with null treated as
            // unticked.
            txtComision.IsEnabled = cbActivarComision.IsChecked.GetValueOrDefault();
        }

        private void tbControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Only the tab at index 4 is acted on; any other selection leaves the flag as it is.
            if (this.tcControl.SelectedIndex == 4)
            {
                if (this.tbIndexChanged)
                {
                    this.tbIndexChanged = false;
                }

            }


        }

    }
}
