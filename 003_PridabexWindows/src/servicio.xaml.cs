/*
 * Edits a service record's per-rate prices and some option toggles. Each of four numbered rates
 * has a price box (txtTarifaN), a checkbox (cbTarifaN) and a label (tbTarifaN). LoadTarifas first
 * resets all four rates to the service's base price, then fills in the rates that have a stored
 * row and ticks their checkboxes. Ticking a checkbox stores the base price for that rate,
 * unticking it deletes the stored row, and leaving a price box saves its value only while its
 * checkbox is ticked. All reads and writes go through Service.Catalogo and Service.Common, keyed
 * by the service's ID taken from _controller.Current.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Source;
using ListBox = System.Windows.Controls.ListBox;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using Pridabex.Windows.Helpers;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Servicio.xaml
    /// </summary>
    public partial class Servicio : UserControl
    {
        /// <summary>
        /// Provides Current, the service being edited, and ControllerKey; every rate handler reads
        /// Current from it.
        /// </summary>
        private readonly ServicioController _controller;
        public int _cantDias;
        private CatalogoService _ctl = new CatalogoService();
        /// <summary>
        /// Cleared by tbControl_SelectionChanged when tab index 3 is selected.
        /// </summary>
        public bool tbIndexChanged;

        public Servicio()
        {
            InitializeComponent();
            // The cache is initialised before ImpuestosOnlyIVA is read, so the tax combo gets its
            // items from a set-up cache.
            SistemaCache.Init(null);
            cbImpVenta.ItemsSource = SistemaCache.ImpuestosOnlyIVA;
            // Preselects the first tax in the list.
            cbImpVenta.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs the parameterless constructor first through this(), so the controls exist before
        /// handlers are attached. The rate handlers are attached only when a controller is given,
        /// because each of them reads _controller.Current.
        /// </summary>
        internal Servicio(ServicioController controller)
            : this()
        {
            _controller = controller;
            if(_controller == null)
                return;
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
        /// Asks for confirmation, then deletes the product-to-service link whose ID is held in the
        /// clicked button's Tag, and refreshes the list for the current service.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            var control = e.OriginalSource as Button;
            // Checks OriginalSource, so a routed click that did not come from a Button is ignored.
            if(control == null)
                return;
            var result = MessageBoxPridaBex.Show(TextResources.QuestionDeleteProductoInServicio, "Pridabex",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if(result == MessageBoxResult.Yes)
            {
                // Tag must hold a boxed int; the unboxing cast fails for any other type.
                var productosServicioID = (int)control.Tag;
                var productosServicioKey = new ProductosServicioRowKey
                {
                    ProductosServicioID = productosServicioID
                };
                Service.Catalogo.DeleteProductosServicio(productosServicioKey);
                RefreshProductosInServicio(_controller.Current.ServicioID);
            }
        }

        internal void RefreshProductosInServicio(long servicioID)
        {
        }

        /// <summary>
        /// Se cargan las tarifas de un servicio.
        /// </summary>
        /// <param name="servicio">servicio con servicioID</param>
        internal void LoadTarifas(ServicioRow servicio)
        {
            // The service's rates are stored against an item whose ItemID equals the ServicioID.
            var itemKey = new ItemRowKey
            {
                ItemID = servicio.ServicioID
            };
            var itemTarifas = Service.Catalogo.GetTarifasByItem(itemKey);
            // Resetting before the loop makes rates without a stored row show the base price,
            // unchecked, with the label visible. For example, with stored rows for rates 2 and 4
            // only, those two show their own Pvp and are ticked, while rates 1 and 3 fall back to
            // the base price.
            ResetTarifas();
            foreach(var itemTarifa in itemTarifas)
            {
                // Rows with a TarifaID outside 1 to 4 are skipped.
                switch(itemTarifa.TarifaID)
                {
                    case 1:
                        txtTarifa1.Value = itemTarifa.Pvp;
                        tbTarifa1.Visibility = Visibility.Hidden;
                        cbTarifa1.IsChecked = true;
                        break;
                    case 2:
                        txtTarifa2.Value = itemTarifa.Pvp;
                        tbTarifa2.Visibility = Visibility.Hidden;
                        cbTarifa2.IsChecked = true;
                        break;
                    case 3:
                        txtTarifa3.Value = itemTarifa.Pvp;
                        tbTarifa3.Visibility = Visibility.Hidden;
                        cbTarifa3.IsChecked = true;
                        break;
                    case 4:
                        txtTarifa4.Value = itemTarifa.Pvp;
                        tbTarifa4.Visibility = Visibility.Hidden;
                        cbTarifa4.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets every rate back to the default state: the price box holds the base price, the label
        /// shows it formatted as currency ("c" uses the current culture) with the PVP suffix, and
        /// the checkbox is cleared.
        /// </summary>
        private void ResetTarifas()
        {
            var servicio = _controller.Current;
            txtTarifa1.Value = servicio.Pvp;
            tbTarifa1.Text = servicio.Pvp.ToString("c") + TextResources.PVPParentesis;
            tbTarifa1.Visibility = Visibility.Visible;
            cbTarifa1.IsChecked = false;

            txtTarifa2.Value = servicio.Pvp;
            tbTarifa2.Text = servicio.Pvp.ToString("c") + TextResources.PVPParentesis;
            tbTarifa2.Visibility = Visibility.Visible;
            cbTarifa2.IsChecked = false;

            txtTarifa3.Value = servicio.Pvp;
            tbTarifa3.Text = servicio.Pvp.ToString("c") + TextResources.PVPParentesis;
            tbTarifa3.Visibility = Visibility.Visible;
            cbTarifa3.IsChecked = false;

            txtTarifa4.Value = servicio.Pvp;
            tbTarifa4.Text = servicio.Pvp.ToString("c") + TextResources.PVPParentesis;
            tbTarifa4.Visibility = Visibility.Visible;
            cbTarifa4.IsChecked = false;
        }

        #region Tarifa eventos LostFocus
        /// <summary>
        /// Saves on focus loss only while the rate's checkbox is ticked. If no row exists for this
        /// rate, one is created.
        /// </summary>
        private void txtTarifa1_LostFocus(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so comparing with true treats a null state as unticked.
            if (cbTarifa1.IsChecked == true) UpdateItemTarifa(1, txtTarifa1.Value);
        }

        private void txtTarifa2_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cbTarifa2.IsChecked == true) UpdateItemTarifa(2, txtTarifa2.Value);
        }

        private void txtTarifa3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cbTarifa3.IsChecked == true) UpdateItemTarifa(3, txtTarifa3.Value);
        }

        private void txtTarifa4_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cbTarifa4.IsChecked == true) UpdateItemTarifa(4, txtTarifa4.Value);
        }
        #endregion

        #region Tarifa eventos Click
        /// <summary>
        /// Inserts or updates the stored price for one rate of the current service. An ID of 0
        /// means the service has not been saved yet, so nothing is written. The row is looked up by
        /// item and rate. A new row is added through AddItemTarifa when none exists; otherwise only
        /// the pvp column of the ItemTarifa table is updated, keyed by itemTarifaID.
        /// </summary>
        private void UpdateItemTarifa(int tarifaID, decimal value)
        {
            var servicio = _controller.Current;
            if(servicio.ServicioID.Equals(0))
                return;
            var itemKey = new ItemRowKey
            {
                ItemID = servicio.ServicioID
            };
            var tarifaKey = new TarifaRowKey
            {
                TarifaID = tarifaID
            };
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(itemKey, tarifaKey);
            if(itemTarifa == null)
            {
                itemTarifa = new ItemTarifaRow
                {
                    ItemID = itemKey.ItemID,
                    TarifaID = tarifaKey.TarifaID,
                    Pvp = value
                };
                var itemTarifaKey = new ItemTarifaRowKey();
                Service.Catalogo.AddItemTarifa(itemTarifa, itemTarifaKey);
            }
            else
            {
                Service.Common.Update("ItemTarifa", "pvp", value, "itemTarifaID", itemTarifa.ItemTarifaID);
            }
        }

        /// <summary>
        /// Click fires after the checkbox toggles, so IsChecked already holds the new state.
        /// Ticking hides the default label, resets the box to the base price and stores that price.
        /// The new rate therefore starts at the base price rather than at whatever the box held.
        /// Unticking shows the label again and deletes the stored row.
        /// </summary>
        private void cbTarifa1_Click(object sender, RoutedEventArgs e)
        {
            if(!cbTarifa1.IsChecked.Value)
            {
                tbTarifa1.Visibility = Visibility.Visible;
                DeleteItemTarifa(1);
            }
            else
            {
                var service = _controller.Current;
                tbTarifa1.Visibility = Visibility.Hidden;
                txtTarifa1.Value = service.Pvp;
                UpdateItemTarifa(1, service.Pvp);
            }
        }

        /// <summary>
        /// Same behaviour as cbTarifa1_Click, applied to rate 2; the handlers for rates 3 and 4
        /// follow the same pattern.
        /// </summary>
        private void cbTarifa2_Click(object sender, RoutedEventArgs e)
        {
            if(!cbTarifa2.IsChecked.Value)
            {
                tbTarifa2.Visibility = Visibility.Visible;
                DeleteItemTarifa(2);
            }
            else
            {
                var service = _controller.Current;
                tbTarifa2.Visibility = Visibility.Hidden;
                txtTarifa2.Value = service.Pvp;
                UpdateItemTarifa(2, service.Pvp);
            }
        }

        private void cbTarifa3_Click(object sender, RoutedEventArgs e)
        {
            if(!cbTarifa3.IsChecked.Value)
            {
                tbTarifa3.Visibility = Visibility.Visible;
                DeleteItemTarifa(3);
            }
            else
            {
                var service = _controller.Current;
                tbTarifa3.Visibility = Visibility.Hidden;
                txtTarifa3.Value = service.Pvp;
                UpdateItemTarifa(3, service.Pvp);
            }
        }

        private void cbTarifa4_Click(object sender, RoutedEventArgs e)
        {
            if(!cbTarifa4.IsChecked.Value)
            {
                tbTarifa4.Visibility = Visibility.Visible;
                DeleteItemTarifa(4);
            }
            else
            {
                var service = _controller.Current;
                tbTarifa4.Visibility = Visibility.Hidden;
                txtTarifa4.Value = service.Pvp;
                UpdateItemTarifa(4, service.Pvp);
            }
        }

        /// <summary>
        /// Removes the stored row for one rate of the current service. Nothing is done when the
        /// service is unsaved (ID 0) or no row exists for that rate.
        /// </summary>
        private void DeleteItemTarifa(int tarifaID)
        {
            var servicio = _controller.Current;
            if(servicio.ServicioID.Equals(0))
                return;
            var itemKey = new ItemRowKey
            {
                ItemID = servicio.ServicioID
            };
            var tarifaKey = new TarifaRowKey
            {
                TarifaID = tarifaID
            };
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(itemKey, tarifaKey);
            if(itemTarifa != null)
            {
                var itemTarifaKey = new ItemTarifaRowKey
                {
                    ItemTarifaID = itemTarifa.ItemTarifaID
                };
                Service.Catalogo.DeleteItemTarifa(itemTarifaKey);
            }
        }
        #endregion

        /// <summary>
        /// Enables the min/max price boxes to match the checkbox. When ticked, both boxes are set
        /// to the base price. When unticked, the early return leaves their values as they were.
        /// When IsChecked is null, the enabled state is left unchanged and both values are still
        /// set to the base price.
        /// </summary>
        private void cbActivarGenerico_Click(object sender, EventArgs e)
        {
            if(cbActivarGenerico.IsChecked != null)
            {
                txtPVPMin.IsEnabled = cbActivarGenerico.IsChecked != null && cbActivarGenerico.IsChecked.Value;
                txtPVPMax.IsEnabled = cbActivarGenerico.IsChecked != null && cbActivarGenerico.IsChecked.Value;
                if(cbActivarGenerico.IsChecked == null || !cbActivarGenerico.IsChecked.Value) return;
            }
            txtPVPMax.Value = _controller.Current.Pvp;
            txtPVPMin.Value = _controller.Current.Pvp;
        }

        private void cbActivarServicioCompuesto_Click(object sender, EventArgs e)
        {
            ActivarDesactivarServiciosCompuesto();
        }

        /// <summary>
        /// Public, so it can be called apart from the click handler to bring the four
        /// composite-service fields into line with the checkbox; a null state counts as unchecked.
        /// </summary>
        public void ActivarDesactivarServiciosCompuesto()
        {
            var state = cbActivarServicioCompuesto.IsChecked.HasValue && cbActivarServicioCompuesto.IsChecked.Value;

            txtServicioPrincipalNombre.IsEnabled = state;
            txtServicioSecundarioNombre.IsEnabled = state;
            txtServicioPrincipalComision.IsEnabled = state;
            txtServicioSecundarioComision.IsEnabled = state;
        }

        private void chActivarPuntos_Click(object sender, EventArgs e)
        {
            // GetValueOrDefault treats a null checkbox state as false, which disables the box.
            txtPuntos.IsEnabled = chActivarPuntos.IsChecked.GetValueOrDefault();
        }

        private void cbActivarComision_Click(object sender, EventArgs e)
        {
            // Same rule as for points: the commission box is enabled only while the checkbox is
            // ticked.
            txtComision.IsEnabled = cbActivarComision.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Evento ante el cambio de tabIndex
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Obtiene el código
            if(tcControl.SelectedIndex == 1)
                txtCodigo.Text = _controller.ControllerKey.ServicioID.ToString();

            // Only tab index 3 goes on past this point, and there the flag is reset, so it stays
            // set only until that tab is next selected.
            if(tcControl.SelectedIndex != 3)
                return;
            if(tbIndexChanged)
            {
                tbIndexChanged = false;
            }
        }
    }
}
