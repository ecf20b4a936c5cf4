/*
 * Lets the user add and rename cash-movement concepts, kept in two lists: income concepts (Ingreso
 * true) and withdrawal concepts (Ingreso false). Each new concept is saved through the service
 * layer first, then gets its generated ID and is added to the shared SistemaCache, so the lists
 * and later lookups see it without reloading. Renames use a GotFocus/LostFocus pair per list: the
 * text on entry is remembered, and on exit a changed name is written to the database and to the
 * cached row.
 */
namespace Pridabex.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using ixsaNex.Pridabex.Data.Entities;
    using Localization;

    /// <summary>
    /// Interaction logic for MovimientosCaja.xaml
    /// </summary>
    public partial class MovimientosCaja
    {
        /// <summary>
        /// Text of the income-list TextBox as it was when it got focus, or after the last saved
        /// rename; LostFocus compares against it to decide whether to write.
        /// </summary>
        private string _entradaName;
        private string _salidaName;

        /// <summary>
        /// Initializes the shared cache before the lists bind to its concept collections.
        /// </summary>
        public MovimientosCaja()
        {
            this.InitializeComponent();

            Cache.SistemaCache.Init(null);

            this.RefreshEntrada();
            this.RefreshSalida();
        }
        /// <summary>
        /// Re-assigning ItemsSource makes the list show concepts added to the cache since the last
        /// binding, and clears any selection.
        /// </summary>
        private void RefreshEntrada()
        {
            this.lstEntrada.ItemsSource = Cache.SistemaCache.MovimientoCajaConceptosIngresos;
            this.lstEntrada.SelectedItem = null;
        }

        private void RefreshSalida()
        {
            this.lstSalida.ItemsSource = Cache.SistemaCache.MovimientoCajaConceptosRetiros;
            this.lstSalida.SelectedItem = null;
        }

        private void btAceptarEntrada_Click(object sender, RoutedEventArgs e)
        {
            // The name must have at least three characters: "ab" (length 2) is rejected with a
            // warning, and "abc" is saved.
            if (!string.IsNullOrEmpty(this.txtEntrada.Text) && this.txtEntrada.Text.Length > 2)
            {
                CajaMovimientoConceptoRowKey key;
                var concepto = new CajaMovimientoConceptoRow { Nombre = this.txtEntrada.Text, Ingreso = true };
                // The service returns the new row's key through the out parameter.
                Service.Sistema.AddCajaMovimientoConcepto(concepto, out key);
                // The ID must be copied before caching, because renames later look the row up in
                // the cache by this ID.
                concepto.CajaMovimientoConceptoID = key.CajaMovimientoConceptoID;
                Cache.SistemaCache.AddCajaMovimientoConcepto(concepto);
                this.txtEntrada.Text = string.Empty;
                this.RefreshEntrada();
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorLonguitudInferior, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void btAceptarSalida_Click(object sender, RoutedEventArgs e)
        {
            // Same rule as for income concepts: fewer than three characters shows the warning and
            // saves nothing.
            if (!string.IsNullOrEmpty(this.txtSalida.Text) && this.txtSalida.Text.Length > 2)
            {
                CajaMovimientoConceptoRowKey key;
                var concepto = new CajaMovimientoConceptoRow { Nombre = this.txtSalida.Text, Ingreso = false };
                Service.Sistema.AddCajaMovimientoConcepto(concepto, out key);
                concepto.CajaMovimientoConceptoID = key.CajaMovimientoConceptoID;
                Cache.SistemaCache.AddCajaMovimientoConcepto(concepto);
                this.txtSalida.Text = string.Empty;
                this.RefreshSalida();
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorLonguitudInferior, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void txtActualizacionEnt_GotFocus(object sender, RoutedEventArgs e)
        {
            var text = sender as System.Windows.Controls.TextBox;
            if (text != null)
            {
                // Baseline for the rename check in txtActualizacionEnt_LostFocus.
                this._entradaName = text.Text;
            }
        }
        private void txtActualizacionSal_GotFocus(object sender, RoutedEventArgs e)
        {
            var text = sender as System.Windows.Controls.TextBox;
            if (text != null)
            {
                this._salidaName = text.Text;
            }
        }
        private void txtActualizacionEnt_LostFocus(object sender, RoutedEventArgs e)
        {
            var text = sender as System.Windows.Controls.TextBox;
            if (text == null)
            {
                return;
            }
            // A write happens only when the text differs from the value captured on focus, so
            // tabbing through unchanged rows costs no database call.
            if (text.Text != this._entradaName)
            {
                // The name is taken from the row bound to the edited TextBox rather than from its text.
                var formaPago = text.DataContext as CajaMovimientoConceptoRow;
                // Generic column update: sets Nombre on the CajaMovimientoConcepto row whose
                // CajaMovimientoConceptoID matches.
                Service.Common.Update("CajaMovimientoConcepto", "Nombre", formaPago.Nombre, "CajaMovimientoConceptoID", formaPago.CajaMovimientoConceptoID);
                Cache.SistemaCache.GetCajaMovimientoConceptoById(formaPago.CajaMovimientoConceptoID).Nombre = formaPago.Nombre;
                // The saved name becomes the new baseline, so a second LostFocus without edits
                // does not write again.
                this._entradaName = formaPago.Nombre;
            }
        }
        private void txtActualizacionSal_LostFocus(object sender, RoutedEventArgs e)
        {
            var text = sender as System.Windows.Controls.TextBox;
            if (text == null)
            {
                return;
            }
            // Withdrawal-list counterpart of txtActualizacionEnt_LostFocus, comparing against
            // _salidaName.
            if (text.Text != this._salidaName)
            {
                var formaPago = text.DataContext as CajaMovimientoConceptoRow;
                Service.Common.Update("CajaMovimientoConcepto", "Nombre", formaPago.Nombre, "CajaMovimientoConceptoID", formaPago.CajaMovimientoConceptoID);
                Cache.SistemaCache.GetCajaMovimientoConceptoById(formaPago.CajaMovimientoConceptoID).Nombre = formaPago.Nombre;
                this._salidaName = formaPago.Nombre;
            }
        }
    }
}
