/*
 * Backs a WPF form that edits the controller's current bono. The period radio buttons write a
 * BonoPeriodo value onto it and then call ActualizaPeriodo. Four numbered rate slots each pair a
 * checkbox, a value box and a label. LoadTarifas resets every slot to the bono's Pvp and then
 * fills in the rates stored for the item; ticking a slot stores the Pvp as that rate, unticking
 * deletes the stored rate, and leaving a ticked value box stores the typed value. The period and
 * rate handlers are subscribed only by the constructor that takes a controller, and they all read
 * _controller.Current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows {
    /// <summary>
    /// Bono.xaml 的互動邏輯
    /// </summary>
    public partial class Bono {
        public Bono() {
            InitializeComponent();

            // The cache is initialised before the tax combo is bound, because the combo's items
            // are read from that cache on the next line.
            SistemaCache.Init(null);
            cbImpVenta.ItemsSource = SistemaCache.ImpuestosOnlyIVA;
            cbImpVenta.SelectedIndex = 0;
        }

        /// <summary>
        /// Stays null when the parameterless constructor is used; in that case none of the period
        /// or rate handlers are subscribed.
        /// </summary>
        private readonly BonoController _controller;
        public BackgroundWorker _bckwrkLoadCheckResult;
        public int _cantDias;
        private CatalogoService _ctl = new CatalogoService();
        private List<ServicioSearchResult> _listaServicios;
        /// <summary>
        /// Cleared by TbControlSelectionChanged whenever the tab at index 4 is selected; nothing in
        /// this file sets it.
        /// </summary>
        public bool tbIndexChanged;


        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent and the tax combo
        /// setup run before any handler is attached.
        /// </summary>
        internal Bono(BonoController controller)
            : this() {

            _controller = controller;
            if(_controller != null) {

                // Filled once per form, with every filter argument null or empty.
                _listaServicios = Service.Catalogo.SearchServicio(null, String.Empty, String.Empty,
                    String.Empty, String.Empty,
                    null, null);
                // Events
                rbSemana.Checked += RbSemanaChecked;
                rbQuincena.Checked += RbQuincenaChecked;
                rbMes.Checked += RbMesChecked;
                rbAño.Checked += RbAñoChecked;
                rbSinCaducidad.Checked += RbSinCaducidadChecked;

                // Rates are written when a value box loses focus, not on each keystroke.
                txtTarifa1.LostFocus += TxtTarifa1LostFocus;
                txtTarifa2.LostFocus += TxtTarifa2LostFocus;
                txtTarifa3.LostFocus += TxtTarifa3LostFocus;
                txtTarifa4.LostFocus += TxtTarifa4LostFocus;

                // Click is used rather than Checked, so only a user's click adds or deletes a rate
                // row; the IsChecked assignments in LoadTarifas and ResetTarifas change the boxes
                // without touching stored rates.
                cbTarifa1.Click += CbTarifa1Click;
                cbTarifa2.Click += CbTarifa2Click;
                cbTarifa3.Click += CbTarifa3Click;
                cbTarifa4.Click += CbTarifa4Click;

            }
        }

        private void chActivarPuntos_Click(object sender, EventArgs e) {
            // GetValueOrDefault treats the indeterminate (null) state as unchecked, which disables
            // the points box.
            txtPuntos.IsEnabled = chActivarPuntos.IsChecked.GetValueOrDefault();
        }

        private void cbActivarGenerico_Click(object sender, EventArgs e) {
            // The session count box follows chGenerico, with null treated as unchecked.
            txtNumSesiones.IsEnabled = chGenerico.IsChecked.GetValueOrDefault();
        }

        private void RbSinCaducidadChecked(object sender, RoutedEventArgs e) {

            // Checked fires only on the button that becomes checked, so a single period change
            // writes one value. The null test covers the three-state case. The four handlers below
            // follow the same pattern, each with its own BonoPeriodo member.
            if (rbSinCaducidad.IsChecked != null && rbSinCaducidad.IsChecked.Value) {
                _controller.Current.BonoPeriodoID = (int)BonoPeriodo.SinCaducidad;
                _controller.ActualizaPeriodo();
            }
        }

        private void RbAñoChecked(object sender, RoutedEventArgs e) {

            if (rbAño.IsChecked != null && (bool)rbAño.IsChecked)
            {
                _controller.Current.BonoPeriodoID = (int)BonoPeriodo.Año;
                _controller.ActualizaPeriodo();
            }
        }

        private void RbMesChecked(object sender, RoutedEventArgs e) {

            if (rbMes.IsChecked != null && (bool)rbMes.IsChecked)
            {
                _controller.Current.BonoPeriodoID = (int)BonoPeriodo.Mes;
                _controller.ActualizaPeriodo();
            }
        }

        private void RbQuincenaChecked(object sender, RoutedEventArgs e) {

            if (rbQuincena.IsChecked != null && (bool)rbQuincena.IsChecked)
            {
                _controller.Current.BonoPeriodoID = (int)BonoPeriodo.Quincena;
                _controller.ActualizaPeriodo();
            }
        }

        private void RbSemanaChecked(object sender, RoutedEventArgs e) {
            if (rbSemana.IsChecked != null && (bool)rbSemana.IsChecked)
            {
                _controller.Current.BonoPeriodoID = (int)BonoPeriodo.Semana;
                _controller.ActualizaPeriodo();
            }
        }




        private void TbControlSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only the tab at index 4 is of interest; selecting any other tab leaves the flag
            // untouched.
            if (tcControl.SelectedIndex != 4)
                return;

            if (tbIndexChanged) {
                tbIndexChanged = false;
            }
        }


        /// <summary>
        /// Resets first, so a slot with no stored rate falls back to the bono's Pvp, hidden and
        /// unticked. Stored rows with TarifaID 1 to 4 then fill their slots, and any other ID is
        /// skipped. For example, rows for TarifaID 2 at 12.50 and TarifaID 7 leave slot 2 ticked
        /// and visible with 12.50. Slots 1, 3 and 4 show the Pvp unticked, and row 7 is ignored.
        /// The label keeps showing the bono's Pvp, not the stored rate.
        /// </summary>
        internal void LoadTarifas(BonoRow bono) {
            // Carreguem
            var itemKey = new ItemRowKey { ItemID = bono.BonoID };
            var lista = Service.Catalogo.GetTarifasByItem(itemKey);

            ResetTarifas();

            foreach (var itemTarifa in lista) {
                switch (itemTarifa.TarifaID) {
                    case 1:
                        txtTarifa1.Value = itemTarifa.Pvp;
                        tbTarifa1.Visibility = Visibility.Visible;
                        cbTarifa1.IsChecked = true;
                        break;

                    case 2:
                        txtTarifa2.Value = itemTarifa.Pvp;
                        tbTarifa2.Visibility = Visibility.Visible;
                        cbTarifa2.IsChecked = true;
                        break;

                    case 3:
                        txtTarifa3.Value = itemTarifa.Pvp;
                        tbTarifa3.Visibility = Visibility.Visible;
                        cbTarifa3.IsChecked = true;
                        break;

                    case 4:
                        txtTarifa4.Value = itemTarifa.Pvp;
                        tbTarifa4.Visibility = Visibility.Visible;
                        cbTarifa4.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// All four slots get the same state: the value box holds Pvp, the label shows Pvp in the
        /// current culture's currency format followed by the PVPParentesis resource, and the label
        /// is hidden and the checkbox unticked.
        /// </summary>
        private void ResetTarifas() {
            var bono = _controller.Current;

            txtTarifa1.Value = bono.Pvp;
            tbTarifa1.Text = String.Format("{0}{1}", bono.Pvp.ToString("c"), TextResources.PVPParentesis);
            tbTarifa1.Visibility = Visibility.Hidden;
            cbTarifa1.IsChecked = false;

            txtTarifa2.Value = bono.Pvp;
            tbTarifa2.Text = String.Format("{0}{1}", bono.Pvp.ToString("c"), TextResources.PVPParentesis);
            tbTarifa2.Visibility = Visibility.Hidden;
            cbTarifa2.IsChecked = false;

            txtTarifa3.Value = bono.Pvp;
            tbTarifa3.Text = String.Format("{0}{1}", bono.Pvp.ToString("c"), TextResources.PVPParentesis);
            tbTarifa3.Visibility = Visibility.Hidden;
            cbTarifa3.IsChecked = false;

            txtTarifa4.Value = bono.Pvp;
            tbTarifa4.Text = String.Format("{0}{1}", bono.Pvp.ToString("c"), TextResources.PVPParentesis);
            tbTarifa4.Visibility = Visibility.Hidden;
            cbTarifa4.IsChecked = false;

        }

        /// <summary>
        /// This saves on focus loss only while the rate's checkbox is checked; a missing rate row
        /// also gets created here.
        /// </summary>
        private void TxtTarifa1LostFocus(object sender, RoutedEventArgs e) {
            if (cbTarifa1.IsChecked == true) UpdateItemTarifa(1, txtTarifa1.Value);
        }

        private void TxtTarifa2LostFocus(object sender, RoutedEventArgs e) {
            if (cbTarifa2.IsChecked == true) UpdateItemTarifa(2, txtTarifa2.Value);
        }

        private void TxtTarifa3LostFocus(object sender, RoutedEventArgs e) {
            if (cbTarifa3.IsChecked == true) UpdateItemTarifa(3, txtTarifa3.Value);
        }

        private void TxtTarifa4LostFocus(object sender, RoutedEventArgs e) {
            if (cbTarifa4.IsChecked == true) UpdateItemTarifa(4, txtTarifa4.Value);
        }

        /// <summary>
        /// Looks up the row for this item and rate, then inserts or updates it. For example, with
        /// BonoID 5, rate 3 and value 9.90: if no row exists, a new row is added with ItemID 5,
        /// TarifaID 3 and Pvp 9.90. If a row with ItemTarifaID 42 exists, its pvp column is set to
        /// 9.90.
        /// </summary>
        private void UpdateItemTarifa(int tarifaID, decimal value) {
            var bono = _controller.Current;

            // With BonoID 0 nothing is written, so rate edits made then live only in the controls.
            if (bono.BonoID.Equals(0))
                return;

            var itemKey = new ItemRowKey { ItemID = bono.BonoID };
            var tarifaKey = new TarifaRowKey { TarifaID = tarifaID };

            // miramos si existe la tarifa
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(itemKey, tarifaKey);
            if (itemTarifa == null) {
                //creamos una nueva
                itemTarifa = new ItemTarifaRow {
                    ItemID = itemKey.ItemID,
                    TarifaID = tarifaKey.TarifaID,
                    Pvp = value
                };
                var newItemTarifaKey = new ItemTarifaRowKey();
                Service.Catalogo.AddItemTarifa(itemTarifa, newItemTarifaKey);
            } else {
                // The generic update names the table, value column and key column as strings, so
                // these must match the stored schema.
                Service.Common.Update("ItemTarifa", "pvp", value, "itemTarifaID", itemTarifa.ItemTarifaID);
            }
        }

        private void CbTarifa1Click(object sender, RoutedEventArgs e) {
            // Null (indeterminate) does nothing. Unticking hides the label and deletes the stored
            // rate. Ticking shows the label and stores the bono's Pvp. The handlers for slots 2 to
            // 4 repeat this with their own controls and rate IDs.
            if (cbTarifa1.IsChecked == null) return;
            if (!cbTarifa1.IsChecked.Value) {
                tbTarifa1.Visibility = Visibility.Hidden;
                DeleteItemTarifa(1);
                return;
            }

            var bono = _controller.Current;

            tbTarifa1.Visibility = Visibility.Visible;
            // Ticking discards any value typed in the box earlier and stores the Pvp. A different
            // rate is saved later, when the box loses focus.
            txtTarifa1.Value = bono.Pvp;
            UpdateItemTarifa(1, bono.Pvp);
        }

        private void CbTarifa2Click(object sender, RoutedEventArgs e) {
            if (cbTarifa2.IsChecked == null) return;
            if (!cbTarifa2.IsChecked.Value) {
                tbTarifa2.Visibility = Visibility.Hidden;
                DeleteItemTarifa(2);
                return;
            }

            var bono = _controller.Current;

            tbTarifa2.Visibility = Visibility.Visible;
            txtTarifa2.Value = bono.Pvp;
            UpdateItemTarifa(2, bono.Pvp);
        }

        private void CbTarifa3Click(object sender, RoutedEventArgs e) {
            if (cbTarifa3.IsChecked == null) return;
            if (!cbTarifa3.IsChecked.Value) {
                tbTarifa3.Visibility = Visibility.Hidden;
                DeleteItemTarifa(3);
                return;
            }

            var bono = _controller.Current;

            tbTarifa3.Visibility = Visibility.Visible;
            txtTarifa3.Value = bono.Pvp;
            UpdateItemTarifa(3, bono.Pvp);
        }

        private void CbTarifa4Click(object sender, RoutedEventArgs e) {
            if (cbTarifa4.IsChecked == null) return;
            if (!cbTarifa4.IsChecked.Value) {
                tbTarifa4.Visibility = Visibility.Hidden;
                DeleteItemTarifa(4);
                return;
            }

            var bono = _controller.Current;

            tbTarifa4.Visibility = Visibility.Visible;
            txtTarifa4.Value = bono.Pvp;
            UpdateItemTarifa(4, bono.Pvp);
        }

        /// <summary>
        /// Uses the same BonoID 0 guard as UpdateItemTarifa and deletes only a row that exists, so
        /// unticking a slot with nothing stored writes nothing.
        /// </summary>
        private void DeleteItemTarifa(int tarifaID) {
            var bono = _controller.Current;

            if (bono.BonoID.Equals(0))
                return;

            var itemKey = new ItemRowKey { ItemID = bono.BonoID };
            var tarifaKey = new TarifaRowKey { TarifaID = tarifaID };

            // miramos si existe la tarifa
            var itemTarifa = Service.Catalogo.GetTarifaByItemAndTarifa(itemKey, tarifaKey);
            if (itemTarifa != null) {
                var delKey = new ItemTarifaRowKey { ItemTarifaID = itemTarifa.ItemTarifaID };
                Service.Catalogo.DeleteItemTarifa(delKey);
            }
        }
    }
}
