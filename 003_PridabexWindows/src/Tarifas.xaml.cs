/*
 * Edits tariff settings: two stored parameters (tariffs enabled and default tariff) and the active
 * flag of the tariff picked by tab. Picking a tab loads that tariff from the service and makes it
 * the data context, so the bound controls show it.
 */
namespace Pridabex.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using ixsaNex.Pridabex.Data.Entities;
    using Localization;

    /// <summary>
    /// Interaction logic for Tarifas.xaml
    /// </summary>
    public partial class Tarifas
    {
        private TarifaRow _tarifa;

        public Tarifas()
        {
            InitializeComponent();
            // Handlers are attached before the stored values are applied below. If SelectedIndex
            // differs from the combo's current index, SelectionChanged fires and writes the same
            // value back.
            chbTarifasActivas.Click += chbTarifasActivas_Click;
            cbTarifaDefault.SelectionChanged += CbTarifaDefaultSelectionChanged;
            chbActivo.Click += ChbActivoClick;
            // The checkbox shows the inverse of TarifasActivas: it is checked when tariffs are
            // disabled.
            chbTarifasActivas.IsChecked = !Parameters.Default.TarifasActivas;
            cbTarifaDefault.SelectedIndex = Parameters.Default.TarifaPorDefecto;
        }

        private void chbTarifasActivas_Click(object sender, RoutedEventArgs e)
        {
            if (this.chbTarifasActivas.IsChecked != null)
            {
                // Stores the inverse again. The user is told to restart, because the change is not
                // applied to the running session.
                Parameters.Default.TarifasActivas = !this.chbTarifasActivas.IsChecked.Value;
                MessageBoxPridaBex.Show(TextResources.InfoReiniciar, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void CbTarifaDefaultSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Parameters.Default.TarifaPorDefecto = this.cbTarifaDefault.SelectedIndex;
        }

        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Tab indexes start at 0 and tariff IDs at 1, so the third tab (index 2) loads tariff
            // 3.
            this.selectHoursWeek.Tarifa = this.tbcFormasPago.SelectedIndex + 1;
            SelectTarifa();
        }

        private void SelectTarifa()
        {
            var key = new TarifaRowKey { TarifaID = this.selectHoursWeek.Tarifa };
            _tarifa = Service.Centro.GetTarifa(key);
            this.DataContext = _tarifa;
        }

        private void ChbActivoClick(object sender, RoutedEventArgs e)
        {
            // Writes the row's Activa value, which the checkbox binding is expected to have
            // updated before Click runs, to the "activa" column of that tariff.
            Service.Common.Update("Tarifa", "activa", _tarifa.Activa, "tarifaID", _tarifa.TarifaID);
        }
    }
}
