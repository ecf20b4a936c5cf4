/*
 * Fills a settings view from Parameters.Default and writes each user edit back to it. The
 * constructor runs InitData while _loadFinished is false; the handlers that check that flag return
 * early, so values set during loading are not saved as edits. The series and drawer-text boxes use
 * a dirty flag set on change and a save step on lost focus or Return; that step validates the
 * text, asks for confirmation and puts the stored value back on Cancel. The view also runs a
 * backup on a background worker, restores a chosen backup file and restarts the program, and
 * switches the tax region by rewriting tax rows through Service.Catalogo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Reactive.Concurrency;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Application = System.Windows.Application;
using MessageBox = Pridabex.Windows.MessageBoxPridaBex;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para General.xaml
    /// </summary>
    public partial class General
    {
        #region variables

        /// <summary>
        /// Tax region picked with the radio buttons, which ChangeImpuesto compares with the stored
        /// region. It starts equal to the stored region, so ChangeImpuesto returns at once until a
        /// button click changes it. RbIvaClick sets 1 and RbIgicClick sets 2.
        /// </summary>
        private int _selection = Parameters.Default.RegionImpuesto;

        /// <summary>
        /// False only while the constructor runs InitData. Handlers that check it return early
        /// during that time, so selections and text set from Parameters.Default are not treated as
        /// user edits.
        /// </summary>
        private readonly bool _loadFinished;

        /// <summary>
        /// Installed printer names shared as ItemsSource by the three printer combo boxes. It is
        /// null when reading the printer list threw.
        /// </summary>
        private System.Drawing.Printing.PrinterSettings.StringCollection _impresoras;

        /// <summary>
        /// Dirty flags, one per text box. The matching Changed handler sets each flag after
        /// loading, and the matching save step reads it and clears it on lost focus or Return.
        /// </summary>
        private bool _textoAbrirCajonChanged;
        private bool _textoDefinicionDocumentoVentaChanged;
        private bool _textoSerieTicketChanged;
        private bool _textoSerieTicketRectificativoChanged;
        private bool _textoSeriePresupuestoChanged;
        private bool _textoSerieFacturaChanged;

        #endregion variables

        /// <summary>
        /// Order matters here: _loadFinished must still be false while InitData fills the controls
        /// and becomes true only afterwards. Setting a readonly field twice is allowed because both
        /// writes are in the constructor.
        /// </summary>
        public General()
        {
            InitializeComponent();

            lblBackupEnterprise.Visibility = System.Windows.Visibility.Collapsed;
            _loadFinished = false;
            InitData();
            _loadFinished = true;
        }

        /// <summary>
        /// Copies each stored setting into its control. When a stored value finds no match, the
        /// time combos and the closing printer keep their current selection, but the three printer
        /// settings are overwritten in Parameters.Default with a fallback.
        /// </summary>
        private void InitData()
        {
            // agenda
            #region Cargar horarios

            foreach (ComboBoxItem item in cmbHoraInicio.Items)
            {
                // Items whose text is not a time are skipped, and the first item equal to the
                // stored start time is selected. If no item matches, the combo keeps the selection
                // it already had.
                TimeSpan timeInicio;
                if (!TimeSpan.TryParse(item.Content.ToString(), out timeInicio))
                    continue;
                if (timeInicio != Parameters.Default.HoraInicio)
                    continue;
                var index = cmbHoraInicio.Items.IndexOf(item);
                cmbHoraInicio.SelectedIndex = index;
                break;
            }
            foreach (ComboBoxItem item in cmbHoraFin.Items)
            {
                TimeSpan timeFin;
                if (!TimeSpan.TryParse(item.Content.ToString(), out timeFin))
                    continue;
                if (timeFin != Parameters.Default.HoraFin)
                    continue;
                cmbHoraFin.SelectedIndex = cmbHoraFin.Items.IndexOf(item);
                break;
            }
            foreach (ComboBoxItem item in cmbMinTimeSlot.Items)
            {
                TimeSpan newMinTimeSlotTicks;
                // Slot items hold minutes only, so "00:" is added in front to parse them as
                // hours:minutes. An item "15" becomes "00:15", a 15 minute TimeSpan, which is then
                // compared with MinTimeSlot.
                if (!TimeSpan.TryParse(string.Format("00:{0}", item.Content.ToString()), out newMinTimeSlotTicks))
                    continue;
                if (newMinTimeSlotTicks != Parameters.Default.MinTimeSlot)
                    continue;
                var index = cmbMinTimeSlot.Items.IndexOf(item);
                cmbMinTimeSlot.SelectedIndex = index;
                break;
            }

            #endregion Cargar horarios
            #region carga impresoras

            txtRuta.Text = Parameters.Default.PathBackup;
            string impdefecto = null;
            // Reading the installed printers can throw. In that case the list is null, the combos
            // get no items and no printer setting is rewritten.
            try
            {
                _impresoras = PrinterSettings.InstalledPrinters;
                // The first installed printer is the fallback. With no printers installed the
                // fallback stays null.
                if (_impresoras.Count > 0)
                    impdefecto = _impresoras[0];
            }
            catch (Exception)
            {
                _impresoras = null;
            }
            var pd = new PrintDocument();
            cmbImpresoraGeneral.ItemsSource = _impresoras;
            // A stored general printer that is not installed is replaced in Parameters.Default by
            // the fallback, so opening this view alone changes the setting. Example: stored "Old"
            // with installed ["A","B"] gives ImpresoraGeneral = "A".
            if (_impresoras != null && !cmbImpresoraGeneral.Items.Contains(Parameters.Default.ImpresoraGeneral))
                Parameters.Default.ImpresoraGeneral = impdefecto;
            // An empty stored name selects the fallback in the combo without storing it.
            cmbImpresoraGeneral.SelectedItem = !string.IsNullOrEmpty(Parameters.Default.ImpresoraGeneral)
                ? Parameters.Default.ImpresoraGeneral
                : impdefecto;
            // The ticket printer follows the same fallback rule as the general printer.
            cmbImpresoraTickets.ItemsSource = _impresoras;
            if (_impresoras != null && !cmbImpresoraTickets.Items.Contains(Parameters.Default.ImpresoraTickets))
                Parameters.Default.ImpresoraTickets = impdefecto;
            cmbImpresoraTickets.SelectedItem = !string.IsNullOrEmpty(Parameters.Default.ImpresoraTickets)
                ? Parameters.Default.ImpresoraTickets
                : impdefecto;
            // The technical printer follows the same fallback rule as well.
            cmbTecnica.ItemsSource = _impresoras;
            if (_impresoras != null && !cmbTecnica.Items.Contains(Parameters.Default.ImpresoraTecnica))
                Parameters.Default.ImpresoraTecnica = impdefecto;
            cmbTecnica.SelectedItem = !string.IsNullOrEmpty(Parameters.Default.ImpresoraTecnica)
                ? Parameters.Default.ImpresoraTecnica
                : impdefecto;

            #endregion carga impresoras
            #region carga cajon

            // The drawer connection list has three fixed entries followed by each serial port name
            // found on this machine. An empty stored connection selects the no-drawer entry.
            var puertos = SerialPort.GetPortNames();
            var sec = string.IsNullOrEmpty(Parameters.Default.ConexionCajon)
                ? TextResources.SinCajon
                : Parameters.Default.ConexionCajon;
            cmbCajonConexion.Items.Add(TextResources.SinCajon);
            cmbCajonConexion.Items.Add(TextResources.ImpresoraTickets);
            cmbCajonConexion.Items.Add(TextResources.USBPosiflex);
            foreach (var p in puertos)
                cmbCajonConexion.Items.Add(p);
            cmbCajonConexion.SelectedItem = sec;

            #endregion carga cajon

            #region impresión tickets

            // Zero means no width is stored, so the text box and the slider keep their XAML
            // values.
            var anchoTicket = Parameters.Default.AnchoTicket;
            if (anchoTicket != 0)
            {
                txtAnchoTicket.Text = anchoTicket.ToString();
                sldAnchoTicket.Value = anchoTicket;
            }

            txtTextoAbrirCajon.Text = Parameters.Default.TextoAbrirCajon;
            // Cleared after filling the box so that the loaded text does not count as an edit.
            _textoAbrirCajonChanged = false;

            #endregion impresión tickets
            #region parameters ventas genéricas

            cbComisionIVA.IsChecked = Parameters.Default.ComisionarIva;
            cbComisionDescuentos.IsChecked = Parameters.Default.ComisionarDescInviPagopuntos;

            cbMostrarPrecios.IsChecked = Parameters.Default.MostrarPrecios;
            cbMostrarStock.IsChecked = Parameters.Default.MostrarStock;

            cbMostrarTeclado.IsChecked = Parameters.Default.TecladoVirtual;

            // Items are cleared before ItemsSource is set, because a WPF ItemsControl refuses an
            // ItemsSource while it holds items added directly.
            cmbLinea.Items.Clear();
            cmbLinea.DisplayMemberPath = "Nombre";
            cmbLinea.SelectedValuePath = "DepartamentoID";
            // Departments are shown by Nombre and identified by DepartamentoID, so SelectedValue
            // is matched against the stored department id.
            cmbLinea.ItemsSource = CatalogoCache.Departamentos;
            cmbLinea.SelectedValue = Parameters.Default.Departamento;
            // Producto false selects the services item and true selects the products item.
            if (!Parameters.Default.Producto)
                cbiServicios.IsSelected = true;
            else
                cbiProductos.IsSelected = true;
            // Sexo true selects cbiHombre and false selects cbiMujer.
            if (!Parameters.Default.Sexo)
                cbiMujer.IsSelected = true;
            else
                cbiHombre.IsSelected = true;

            #endregion parameters ventas genéricas

            // A stored 1 checks IVA, 2 checks IGIC and 3 checks IPSI. Any other value leaves all
            // three buttons as they are.
            var impuesto = Parameters.Default.RegionImpuesto;
            switch (impuesto)
            {
                case 1:
                    rbIVA.IsChecked = true;
                    break;
                case 2:
                    rbIgic.IsChecked = true;
                    break;
                case 3:
                    rbIpsi.IsChecked = true;
                    break;
            }

            cbEnviarSMSCierre.IsChecked = Parameters.Default.EnviarSmsCierre;
            cbEnviarEmailCierre.IsChecked = Parameters.Default.EnviarEmailCierre;
            // Selects the closing-printer item whose text equals the stored name. When nothing
            // matches, the combo stays as it is.
            foreach (ComboBoxItem item in cmbImpresoraCierre.Items)
            {
                if (item.Content.ToString() != Parameters.Default.ImpresoraCierre)
                    continue;
                var index = cmbImpresoraCierre.Items.IndexOf(item);
                cmbImpresoraCierre.SelectedIndex = index;
                break;
            }
            // The test button is enabled only when a drawer connection is stored, the same rule
            // ConexionCajonChanged applies later.
            if (Parameters.Default.ConexionCajon.Equals(TextResources.SinCajon) ||
                Parameters.Default.ConexionCajon == string.Empty)
            {
                btnProbarConexionCajon.IsEnabled = false;
            }
            else
            {
                btnProbarConexionCajon.IsEnabled = true;
            }
            cbActivarFacturas.IsChecked = Parameters.Default.FacturacionActivada;

            // A non-empty value must be a GUID string, because the Guid constructor throws
            // FormatException otherwise. The employee's full name is then read back from
            // Service.Centro for display.
            if (Parameters.Default.EmpleadoVentas != string.Empty)
            {
                var empleadoKey = new EmpleadoRowKey {EmpleadoID = new Guid(Parameters.Default.EmpleadoVentas)};
                var empleado = Service.Centro.GetEmpleado(empleadoKey);
                txtSelectEmpleado.Text = string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos);
            }

            // The stored color is text that BrushConverter can read, as written by
            // CustomCpSelectedColorChanged. If the converted brush is not a SolidColorBrush, the
            // fill becomes null.
            var converter = new BrushConverter();
            customCP.recContent.Fill = (converter.ConvertFromString(Parameters.Default.Color) as SolidColorBrush);
            // SegundaMoneda_Init fills the currency list from every specific culture, then shows
            // the stored currency and factor.
            SegundaMoneda_Init();
            cbIncluirPrevision.IsChecked = Parameters.Default.ForecastBackup;

            // The series boxes are filled last. Their Changed handlers strip spaces even now, but
            // they set no dirty flag while _loadFinished is false.
            txtDefinicionDocumentoVenta.Text = Parameters.Default.DefinicionDocumentoVenta;
            txtSerieTicket.Text = Parameters.Default.SerieTicket;
            txtSerieTicketRectificativo.Text = Parameters.Default.SerieTicketRectificativo;
            txtSeriePresupuesto.Text = Parameters.Default.SeriePresupuesto;
            txtSerieFactura.Text = Parameters.Default.SerieFactura;
            txtTextoTicket.Text = Parameters.Default.TextoTicket;
            txtPlantillaSms.Text = Parameters.Default.TextoSMS;
        }

        /// <summary>
        /// Returns one "EnglishName - Symbol" entry per distinct currency, in culture order. The
        /// Where filter is lazy and runs while the foreach adds, so each region is checked against
        /// the entries added so far. Example: two cultures sharing the same currency name and
        /// symbol add a single entry.
        /// </summary>
        public List<string> FillWithIsoCurrencySymbols()
        {
            try
            {
                var monedas = new List<string>();
                // Here each RegionInfo is built from the culture's LCID.
                var l = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                    .Select(cultureInfo => new RegionInfo(cultureInfo.LCID))
                    .Where(regionInfo => !monedas.Contains(string.Format("{0} - {1}", regionInfo.CurrencyEnglishName, regionInfo.CurrencySymbol)));
                foreach (var regionInfo in l)
                {
                    monedas.Add(string.Format("{0} - {1}", regionInfo.CurrencyEnglishName, regionInfo.CurrencySymbol));
                }
                return monedas;
            }
            catch
            {
                // If building from LCIDs throws at any point, the partial list is dropped and
                // rebuilt from scratch from culture names, giving entries of the same form.
                var monedasError = new List<string>();
                var l = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                    .Select(cultureInfo => new RegionInfo(cultureInfo.Name))
                    .Where(regionInfo => !monedasError.Contains(string.Format("{0} - {1}", regionInfo.CurrencyEnglishName, regionInfo.CurrencySymbol)));
                foreach (var regionInfo in l)
                {
                    monedasError.Add(string.Format("{0} - {1}", regionInfo.CurrencyEnglishName, regionInfo.CurrencySymbol));
                }
                return monedasError;
            }
        }

        #region funciones

        /// <summary>
        /// Restores the backup file named in txtRutaRestaurar after a yes/no confirmation. An empty
        /// path stops with a message and changes nothing.
        /// </summary>
        private void RestaurarLocal()
        {
            if (string.IsNullOrEmpty(txtRutaRestaurar.Text))
            {
                MessageBox.Show(TextResources.ErrorBackupFichero, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            if (MessageBox.Show(TextResources.QuestionBackup1 + Environment.NewLine + TextResources.QuestionBackup2, "Pridabex",
                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    // On success the user is told, then the WPF application shuts down and Windows
                    // Forms restarts the process, so the program runs again after the restore. Any
                    // exception from the restore is shown with its message, and the program keeps
                    // running.
                    Service.Sistema.RestoreBackup(txtRutaRestaurar.Text);
                    MessageBox.Show(TextResources.InfoBackupRestore1 + Environment.NewLine + TextResources.InfoBackupRestore2, "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK);
                    Application.Current.Shutdown();
                    System.Windows.Forms.Application.Restart();
                }
                catch (Exception err)
                {
                    MessageBox.Show(string.Format(TextResources.ErrorBackupRestore2, Environment.NewLine, err.Message), "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// Stores the drawer-opening text only when it was edited since the last save, then clears
        /// the flag. TextoAbrirCajonKeyDown calls this on Return.
        /// </summary>
        private void IntentaGuardarTextoAbrirCajon()
        {
            if (!_textoAbrirCajonChanged)
                return;
            Parameters.Default.TextoAbrirCajon = txtTextoAbrirCajon.Text;
            _textoAbrirCajonChanged = false;
        }

        #endregion funciones

        #region selecciones

        /// <summary>
        /// Always returns false, so Restore never opens the restore popup and goes straight to the
        /// local restore.
        /// </summary>
        private static bool UserHasRestoreService()
        {
            return false;
        }

        /// <summary>
        /// Both combos are parsed, and the end time is stored only when it is later than the start.
        /// Example: start 09:00 and a new end of 08:00 shows an error, and HoraFin keeps its old
        /// value even though the combo stays on 08:00.
        /// </summary>
        private void HoraFinChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;

            TimeSpan horaFin;
            TimeSpan horaInicio;
            if (TimeSpan.TryParse(((ComboBoxItem)cmbHoraFin.SelectedItem).Content.ToString(), out horaFin) &&
                TimeSpan.TryParse(((ComboBoxItem)cmbHoraInicio.SelectedItem).Content.ToString(), out horaInicio) &&
                horaFin > horaInicio)
                Parameters.Default.HoraFin = horaFin;
            else
                MessageBox.Show(TextResources.ErrorValorIncorrecto, "Pridabex");
        }

        /// <summary>
        /// Stores the new slot length, parsed with the same "00:" prefix as in InitData. An item
        /// that cannot be parsed shows an error and keeps the stored value.
        /// </summary>
        private void MinTimeSlotChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;

            TimeSpan newMinTimeSlotTicks;

            if (TimeSpan.TryParse(string.Format("00:{0}", ((ComboBoxItem)cmbMinTimeSlot.SelectedItem).Content.ToString()), out newMinTimeSlotTicks))
                Parameters.Default.MinTimeSlot = newMinTimeSlotTicks;
            else
                MessageBox.Show(TextResources.ErrorValorIncorrecto, "Pridabex");
        }

        /// <summary>
        /// The folder chosen in the dialog is stored as the backup path and shown in the box.
        /// Cancelling changes nothing.
        /// </summary>
        private void RutaClick(object sender, EventArgs e)
        {
            using (var fb = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (fb.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                Parameters.Default.PathBackup = fb.SelectedPath;
                txtRuta.Text = Parameters.Default.PathBackup;
            }
        }

        /// <summary>
        /// Only fills the restore path box; the restore itself runs from Restore. The dialog opens
        /// in the backup folder and offers .sdf and .zip files.
        /// </summary>
        private void RutaRestaurarClick(object sender, EventArgs e)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                InitialDirectory = Parameters.Default.PathBackup,
                Filter = "Copias de Seguridad (.sdf,.zip)|*.sdf;*.zip|SDF (.sdf)|*.sdf|Zip (*.zip)|*.zip",
                DefaultExt = "sdf"
            };
            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            txtRutaRestaurar.Text = openFileDialog.FileName;
        }

        /// <summary>
        /// Runs only with a non-empty backup folder and a yes answer. The backup runs on a
        /// BackgroundWorker thread so the view stays responsive, and the outcome arrives through
        /// BckWorkerRunWorkerCompleted.
        /// </summary>
        private void BackupNow(object sender, EventArgs e)
        {
            if (txtRuta.Text.Length > 0)
            {
                if (MessageBox.Show(TextResources.QuestionBackupNow, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    var bckWorker = new BackgroundWorker();
                    bckWorker.DoWork += BckWorkerDoWork;
                    bckWorker.RunWorkerCompleted += BckWorkerRunWorkerCompleted;
                    bckWorker.RunWorkerAsync();
                }
            }
            else
                MessageBox.Show(TextResources.InfoRutaBackup, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Runs off the UI thread. The BackUp result becomes e.Result, and an exception thrown here
        /// ends up in e.Error instead.
        /// </summary>
        private static void BckWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = Service.Sistema.BackUp(true);
        }

        /// <summary>
        /// Success needs no error and a result that is the boolean true. A thrown exception, false
        /// or any other result shows the backup path error. Because the worker was started from the
        /// UI thread, this handler runs back on it and can show message boxes.
        /// </summary>
        private static void BckWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && e.Result is bool && (bool)e.Result)
            {
                MessageBox.Show(TextResources.InfoBackup, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            else
            {
                MessageBox.Show(TextResources.ErrorBackupRuta, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Because UserHasRestoreService returns false, this closes the popup and calls
        /// RestaurarLocal.
        /// </summary>
        private void Restore(object sender, EventArgs e)
        {
            if (UserHasRestoreService())
            {
                lbRestaurar.SelectedItem = null;
                popupRestaurar.IsOpen = true;
            }
            else
            {
                popupRestaurar.IsOpen = false;
                RestaurarLocal();
            }
        }

        /// <summary>
        /// Mirrors HoraFinChanged: the start time is stored only when it is earlier than the
        /// selected end. Otherwise an error is shown and HoraInicio keeps its old value.
        /// </summary>
        private void HoraInicioChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            TimeSpan horaFin;
            TimeSpan horaInicio;
            if (TimeSpan.TryParse(((ComboBoxItem)cmbHoraFin.SelectedItem).Content.ToString(), out horaFin) &&
                TimeSpan.TryParse(((ComboBoxItem)cmbHoraInicio.SelectedItem).Content.ToString(), out horaInicio) &&
                horaFin > horaInicio)
                Parameters.Default.HoraInicio = horaInicio;
            else
                MessageBox.Show(TextResources.ErrorValorIncorrecto, "Pridabex");
        }

        /// <summary>
        /// Each printer combo writes its selected name straight to the matching setting once
        /// loading is over.
        /// </summary>
        private void ImpresoraGeneralChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.ImpresoraGeneral = cmbImpresoraGeneral.SelectedItem.ToString();
        }

        private void ImpresoraTecnicoChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.ImpresoraTecnica = cmbTecnica.SelectedItem.ToString();
        }

        private void ImpresoraTicketsChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.ImpresoraTickets = cmbImpresoraTickets.SelectedItem.ToString();
        }

        /// <summary>
        /// Stores the chosen connection. The test button is enabled for anything except the
        /// no-drawer entry or an empty string.
        /// </summary>
        private void ConexionCajonChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.ConexionCajon = cmbCajonConexion.SelectedItem.ToString();
            if (Parameters.Default.ConexionCajon.Equals(TextResources.SinCajon) || Parameters.Default.ConexionCajon == "")
            {
                btnProbarConexionCajon.IsEnabled = false;
            }
            else
            {
                btnProbarConexionCajon.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only marks the text as edited. Saving waits for lost focus or Return, so keystrokes are
        /// not written one by one.
        /// </summary>
        private void TextoAbrirCajonChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            _textoAbrirCajonChanged = true;
        }

        /// <summary>
        /// Does the same check and save as IntentaGuardarTextoAbrirCajon, plus the load guard.
        /// </summary>
        private void TextoAbrirCajonLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished || !_textoAbrirCajonChanged)
                return;
            Parameters.Default.TextoAbrirCajon = txtTextoAbrirCajon.Text;
            _textoAbrirCajonChanged = false;
        }

        /// <summary>
        /// Return saves through IntentaGuardarTextoAbrirCajon; other keys do nothing here.
        /// </summary>
        private void TextoAbrirCajonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarTextoAbrirCajon();
        }

        /// <summary>
        /// Updates only the displayed number while the slider moves. Convert.ToInt32 rounds to the
        /// nearest integer and sends halves to the even one, so 57.6 shows 58 and 46.5 shows 46.
        /// </summary>
        private void SldAnchoTicketChanged(object sender, EventArgs e)
        {
            txtAnchoTicket.Text = Convert.ToInt32(sldAnchoTicket.Value).ToString();
        }

        /// <summary>
        /// The width is stored on mouse release, not on each slider step.
        /// </summary>
        private void SldAnchoTicketMouseUp(object sender, EventArgs e)
        {
            Parameters.Default.AnchoTicket = Convert.ToInt32(sldAnchoTicket.Value);
        }

        /// <summary>
        /// IsChecked is null only for an indeterminate box, and then the setting is left as it is.
        /// The other check box handlers below follow the same rule.
        /// </summary>
        private void CbComisionIvaClick(object sender, EventArgs e)
        {
            if (cbComisionIVA.IsChecked != null)
                Parameters.Default.ComisionarIva = (bool)cbComisionIVA.IsChecked;
        }

        private void CbComisionDescuentosClick(object sender, EventArgs e)
        {
            if (cbComisionDescuentos.IsChecked != null)
                Parameters.Default.ComisionarDescInviPagopuntos = (bool)cbComisionDescuentos.IsChecked;
        }

        private void CbMostrarPreciosClick(object sender, EventArgs e)
        {
            if (cbMostrarPrecios.IsChecked != null)
                Parameters.Default.MostrarPrecios = (bool)cbMostrarPrecios.IsChecked;
        }

        /// <summary>
        /// The restart notice is shown after every click, whether or not the value was stored.
        /// </summary>
        private void CbMostrarTecladoVirtualClick(object sender, EventArgs e)
        {
            if (cbMostrarTeclado.IsChecked != null)
                Parameters.Default.TecladoVirtual = (bool)cbMostrarTeclado.IsChecked;
            MessageBox.Show(TextResources.InfoReiniciar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// SelectedValue is the DepartamentoID. With nothing selected, Convert.ToInt32 turns null
        /// into 0.
        /// </summary>
        private void CmbLineaChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.Departamento = Convert.ToInt32(cmbLinea.SelectedValue);
        }

        /// <summary>
        /// Stores true when the male item is selected and false otherwise.
        /// </summary>
        private void CmbSexoChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.Sexo = cbiHombre.IsSelected;
        }

        /// <summary>
        /// Stores true when products is selected and false for services.
        /// </summary>
        private void CmbRamaChanged(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            Parameters.Default.Producto = cbiProductos.IsSelected;
        }

        private void CbMostrarStockClick(object sender, RoutedEventArgs e)
        {
            if (cbMostrarStock.IsChecked != null)
                Parameters.Default.MostrarStock = (bool)cbMostrarStock.IsChecked;
        }

        #endregion selecciones

        #region Impuestos

        /// <summary>
        /// Switches the tax region after two confirmations and reshapes the tax rows to match. Rows
        /// are rewritten only when going from IGIC to IVA or from IVA to IGIC; choosing IPSI only
        /// stores region 3. After a change, both tax caches are reloaded. The restart notice at the
        /// end appears whenever the first question gets a yes, even if the second gets a no or the
        /// change fails.
        /// </summary>
        private void ChangeImpuesto(object sender, EventArgs e)
        {
            if (Parameters.Default.RegionImpuesto.Equals(_selection)) return;
            if (MessageBox.Show(TextResources.QuestionChangeImpuesto, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes) return;
            if (MessageBox.Show(TextResources.QuestionChangeImpuesto2, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    // The radio buttons decide the target region, while the stored region decides
                    // whether rows must be rewritten.
                    if (rbIVA.IsChecked == true)
                    {
                        // Going from IGIC back to IVA, rows 1 to 3 get the three plain IVA rates.
                        // Service.Centro.SetImpuestoIDentity(4) is called, and then the two
                        // surcharge rows and the exempt row are added again.
                        if (Parameters.Default.RegionImpuesto == 2)
                        {
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 1, Nombre = "Iva 21%", PorcIVA = 21, PorcRE = 0 });
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 2, Nombre = "Iva 10%", PorcIVA = 10, PorcRE = 0 });
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 3, Nombre = "Iva 4%", PorcIVA = 4, PorcRE = 0 });
                            Service.Centro.SetImpuestoIDentity(4);

                            Service.Catalogo.AddImpuesto(new ImpuestoRow { Nombre = "Iva 21% RE 5.2%", PorcIVA = 21, PorcRE = 5.2 });
                            Service.Catalogo.AddImpuesto(new ImpuestoRow { Nombre = "Iva 10% RE 1.4%", PorcIVA = 10, PorcRE = 1.4 });
                            Service.Catalogo.AddImpuesto(new ImpuestoRow { Nombre = "Exento Impuesto", PorcIVA = 0, PorcRE = 0 });
                        }
                        Parameters.Default.RegionImpuesto = 1;
                    }
                    else if (rbIgic.IsChecked == true)
                    {
                        // Going from IVA to IGIC, the ids of the 21% row with 5.2% surcharge, the
                        // 10% row with 1.4% surcharge and the exempt row are found by their rates
                        // and name.
                        if (Parameters.Default.RegionImpuesto == 1)
                        {
                            int idIgrr = 0;
                            int idIgrp = 0;
                            int idExcento = 0;
                            var imp = new ImpuestoRowKey();
                            // When several rows match, the last one read wins. When none matches,
                            // that id stays 0, and 0 is then passed to the calls below.
                            foreach (var impuestoRow in Service.Sistema.GetAllImpuesto())
                            {
                                if (impuestoRow.PorcIVA == 21 && impuestoRow.PorcRE == 5.2)
                                    idIgrr = impuestoRow.ImpuestoID;
                                if (impuestoRow.PorcIVA == 10 && impuestoRow.PorcRE == 1.4)
                                    idIgrp = impuestoRow.ImpuestoID;
                                if (impuestoRow.PorcIVA == 0 && impuestoRow.Nombre.Contains("Exento"))
                                    idExcento = impuestoRow.ImpuestoID;
                            }
                            // Products still pointing at the two surcharge rows and the exempt row
                            // are moved to rows 1, 2 and 3 before those rows are deleted below.
                            // Reversing this order would delete rows that products still reference.
                            Service.Catalogo.ActualizaImpuestoProducto(idIgrr, 1);
                            Service.Catalogo.ActualizaImpuestoProducto(idIgrp, 2);
                            Service.Catalogo.ActualizaImpuestoProducto(idExcento, 3);

                            // Rows 1 to 3 are reused for the three IGIC rates, so products already
                            // pointing at them now carry IGIC.
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 1, Nombre = "IGIC 7%", PorcIVA = 7, PorcRE = 0 });
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 2, Nombre = "IGIC 3%", PorcIVA = 3, PorcRE = 0 });
                            Service.Catalogo.UpdateImpuesto(new ImpuestoRow { ImpuestoID = 3, Nombre = "IGIC 0%", PorcIVA = 0, PorcRE = 0 });
                            Service.Catalogo.DeleteImpuesto(new ImpuestoRowKey { ImpuestoID = idIgrr });
                            Service.Catalogo.DeleteImpuesto(new ImpuestoRowKey { ImpuestoID = idIgrp });
                            Service.Catalogo.DeleteImpuesto(new ImpuestoRowKey { ImpuestoID = idExcento });
                        }
                        Parameters.Default.RegionImpuesto = 2;
                    }
                    else
                    {
                        Parameters.Default.RegionImpuesto = 3;
                    }
                    // Both caches receive the same freshly read list, so they match the rows just
                    // written.
                    var impuestosTemporal = new System.Collections.ObjectModel.ObservableCollection<ImpuestoRow>(Service.Sistema.GetAllImpuesto());
                    SistemaCache.InvalidateImpuestos(impuestosTemporal);
                    SistemaCache.InvalidateImpuestosOnlyIva(impuestosTemporal);
                    MessageBox.Show(TextResources.ChangeImpuestoOk, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                catch (Exception)
                {
                    // A failure during the row changes keeps the rows already written and leaves
                    // the stored region unchanged, because RegionImpuesto is set only after them.
                    MessageBox.Show(TextResources.ChangeImpuestoError, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            MessageBox.Show(TextResources.InfoReiniciar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Checks the radio button for the stored region, using the same mapping as InitData.
        /// </summary>
        private void GridInitialized(object sender, EventArgs e)
        {
            switch (Parameters.Default.RegionImpuesto)
            {
                case 1:
                    rbIVA.IsChecked = true;
                    break;

                case 2:
                    rbIgic.IsChecked = true;
                    break;

                case 3:
                    rbIpsi.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Only records the choice; nothing is stored until ChangeImpuesto runs.
        /// </summary>
        private void RbIvaClick(object sender, RoutedEventArgs e)
        {
            _selection = 1;
        }

        private void RbIgicClick(object sender, RoutedEventArgs e)
        {
            _selection = 2;
        }

        #endregion Impuestos

        /// <summary>
        /// Follows the same null rule as the other check boxes.
        /// </summary>
        private void CbEnviarSmsCierreClick(object sender, RoutedEventArgs e)
        {
            if (cbEnviarSMSCierre.IsChecked != null)
                Parameters.Default.EnviarSmsCierre = (bool)cbEnviarSMSCierre.IsChecked;
        }

        private void CbEnviarEmailCierreClick(object sender, RoutedEventArgs e)
        {
            if (cbEnviarEmailCierre.IsChecked != null)
                Parameters.Default.EnviarEmailCierre = (bool)cbEnviarEmailCierre.IsChecked;
        }

        /// <summary>
        /// Finds the item at SelectedIndex by counting and stores its text. With SelectedIndex -1
        /// nothing is stored. There is no load guard, so the selection made in InitData writes the
        /// same name back.
        /// </summary>
        private void CmbImpresoraCierreSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var i = 0;
            foreach (ComboBoxItem item in cmbImpresoraCierre.Items)
            {
                if (cmbImpresoraCierre.SelectedIndex != i)
                {
                    i++;
                    continue;
                }
                Parameters.Default.ImpresoraCierre = item.Content.ToString();
                break;
            }
        }

        /// <summary>
        /// Calls Print.AbrirCajon with TipoAperturaCajon.APeticionDesdePantallaConfiguracion and
        /// null for the other two arguments.
        /// </summary>
        private void BtnProbarConexionCajonClick(object sender, RoutedEventArgs e)
        {
            Print.AbrirCajon(null, TipoAperturaCajon.APeticionDesdePantallaConfiguracion, null);
        }

        /// <summary>
        /// Item 0 is the local restore. Any selection closes the popup.
        /// </summary>
        private void LbRestaurarSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbRestaurar.SelectedIndex == 0)
                RestaurarLocal();
            popupRestaurar.IsOpen = false;
        }

        /// <summary>
        /// Clears the list selection so that picking the same item next time the popup opens still
        /// raises a selection change.
        /// </summary>
        private void BtnRestaurarLostFocus(object sender, RoutedEventArgs e)
        {
            lbRestaurar.SelectedItem = null;
            popupRestaurar.IsOpen = false;
        }

        /// <summary>
        /// If the dialog returns true with no employee or an empty id, the default sales employee
        /// is cleared. Otherwise the id is stored as a string and the name is read back from
        /// Service.Centro. Cancelling the dialog keeps the current setting.
        /// </summary>
        private void BtnSelectEmpleadoClick(object sender, RoutedEventArgs e)
        {
            var window = new SeleccionEmpleado(true);
            var resultado = window.CustomShowDialog();
            if (resultado == true)
            {
                if (window.SeleccionEmpleadoViewModel.SelectedEmpleado == null ||
                    window.SeleccionEmpleadoViewModel.SelectedEmpleado.EmpleadoID == Guid.Empty)
                {
                    Parameters.Default.EmpleadoVentas = string.Empty;
                    txtSelectEmpleado.Text = string.Empty;
                }
                else
                {
                    Parameters.Default.EmpleadoVentas = window.SeleccionEmpleadoViewModel.SelectedEmpleado.EmpleadoID.ToString();
                    var empleado = Service.Centro.GetEmpleado(window.SeleccionEmpleadoViewModel.SelectedEmpleado);
                    txtSelectEmpleado.Text = string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos);
                }
            }
        }

        /// <summary>
        /// Stores the invoicing switch and shows the restart notice after every click.
        /// </summary>
        private void cbActivarFacturasClick(object sender, RoutedEventArgs e)
        {
            if (cbActivarFacturas.IsChecked != null)
                Parameters.Default.FacturacionActivada = (bool)cbActivarFacturas.IsChecked;
            MessageBox.Show(TextResources.InfoReiniciar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// SolidColorBrush.ToString gives "#AARRGGBB" text, which InitData turns back into a brush
        /// with BrushConverter.
        /// </summary>
        private void CustomCpSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Parameters.Default.Color = new SolidColorBrush(e.NewValue).ToString();
        }

        /// <summary>
        /// Fills the currency list, selects the stored currency and shows the factor. A stored
        /// factor of 0, meaning none, leaves the box empty.
        /// </summary>
        private void SegundaMoneda_Init()
        {
            cmbSegundaMoneda.ItemsSource = FillWithIsoCurrencySymbols();
            cmbSegundaMoneda.SelectedItem = Parameters.Default.SegundaMoneda;
            txtFactorConversion.Text = Parameters.Default.FactorConversion != 0 ? Parameters.Default.FactorConversion.ToString() : string.Empty;
            SegundaMoneda_FormatLabelInfo();
        }

        /// <summary>
        /// A currency is stored only together with a nonzero factor. If a factor is already stored,
        /// the currency alone is saved; otherwise the factor box must be nonzero and both are
        /// saved. Example: a stored factor of 0 and an empty box leave SegundaMoneda unchanged, but
        /// the label still refreshes.
        /// </summary>
        private void CmbSegundaMonedaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_loadFinished)
                return;
            if (cmbSegundaMoneda.SelectedItem != null)
            {
                if (Parameters.Default.FactorConversion != 0)
                {
                    Parameters.Default.SegundaMoneda = cmbSegundaMoneda.SelectedItem.ToString();
                }
                else
                {
                    var valor = Convert.ToDouble(txtFactorConversion.Value);
                    if (txtFactorConversion.Value != 0)
                    {
                        Parameters.Default.FactorConversion = valor;
                        Parameters.Default.SegundaMoneda = cmbSegundaMoneda.SelectedItem.ToString();
                    }
                }
            }
            SegundaMoneda_FormatLabelInfo();
        }

        /// <summary>
        /// A nonzero factor is stored only while a currency is selected, and that currency is saved
        /// with it only if none is stored yet. A zero factor is never stored; if a factor was
        /// stored before, a warning appears and the old factor stays.
        /// </summary>
        private void TxtFactorConversionLostFocus(object sender, RoutedEventArgs e)
        {
            if (txtFactorConversion.Value != 0)
            {
                var f = Convert.ToDouble(txtFactorConversion.Value);
                if (cmbSegundaMoneda.SelectedItem != null)
                {
                    if (string.IsNullOrEmpty(Parameters.Default.SegundaMoneda))
                    {
                        Parameters.Default.SegundaMoneda = cmbSegundaMoneda.SelectedItem.ToString();
                    }
                    Parameters.Default.FactorConversion = f;
                }
                SegundaMoneda_FormatLabelInfo();
                return;
            }//cuando viene el factor de conversion vacío, pero el valor existía se avisa del mensaje
            if (Parameters.Default.FactorConversion != 0)
            {
                MessageBox.Show("El factor de conversión no tiene un valor correcto. Debe ser un valor distinto de cero.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Clears both settings, the currency selection, the factor box and the conversion label.
        /// </summary>
        private void BtnResetSegundaMonedaClick(object sender, RoutedEventArgs e)
        {
            Parameters.Default.SegundaMoneda = string.Empty;
            Parameters.Default.FactorConversion = 0;
            cmbSegundaMoneda.SelectedIndex = -1;
            txtFactorConversion.Text = String.Empty;
            lbTotal.Content = String.Empty;
        }

        /// <summary>
        /// Builds the conversion line shown under the currency list. The symbol is the text after
        /// "- " in the item: for "US Dollar - $" IndexOf gives 10, plus 2 gives 12, so the symbol
        /// is "$". With factor 0.5 the line reads "1 $ = 2" followed by the current region's
        /// currency symbol, since 1/0.5 = 2 and {1:0.##} keeps at most two decimals.
        /// </summary>
        private void SegundaMoneda_FormatLabelInfo()
        {
            var info = string.Empty;
            if (cmbSegundaMoneda.SelectedItem != null)
            {
                var simbolo = cmbSegundaMoneda.SelectedItem.ToString();
                // No selection or a zero factor leaves the label empty.
                if (!string.IsNullOrEmpty(simbolo) && Parameters.Default.FactorConversion != 0)
                {
                    simbolo = simbolo.Substring(simbolo.IndexOf("-") + 2);
                    info = string.Format("1 {0} = {1:0.##} {2}", simbolo, 1 / Parameters.Default.FactorConversion, RegionInfo.CurrentRegion.CurrencySymbol);
                }
            }
            lbTotal.Content = info;
        }

        private void CbIncluirPrevisionClick(object sender, RoutedEventArgs e)
        {
            if (cbIncluirPrevision.IsChecked != null)
                Parameters.Default.ForecastBackup = (bool)cbIncluirPrevision.IsChecked;
        }

        /// <summary>
        /// Spaces are stripped as they are typed, even during load. Example: "AB" with the caret at
        /// 2, plus a typed space, gives "AB " with the caret at 3, which becomes "AB" with the
        /// caret at 2.
        /// </summary>
        private void TextoDefinicionDocumentoVentaChanged(object sender, EventArgs e)
        {
            if (txtDefinicionDocumentoVenta.Text.Contains(" "))
            {
                var caretIndex = txtDefinicionDocumentoVenta.CaretIndex;
                txtDefinicionDocumentoVenta.Text = txtDefinicionDocumentoVenta.Text.Replace(" ", "");
                txtDefinicionDocumentoVenta.CaretIndex = caretIndex - 1;
            }
            if (!_loadFinished)
                return;
            _textoDefinicionDocumentoVentaChanged = true;
        }

        private void TextoDefinicionDocumentoVentaLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            IntentaGuardarDefinicionDocumentoVenta();
        }

        /// <summary>
        /// Return saves. This box has no key filter, unlike the series boxes.
        /// </summary>
        private void TextoDefinicionDocumentoVentaKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarDefinicionDocumentoVenta();
        }

        /// <summary>
        /// Runs only after an edit. Empty text is refused and the stored value is put back, leaving
        /// the flag set. A different text is stored only on OK, and Cancel puts the stored value
        /// back. Past the empty check, the flag is cleared in every case.
        /// </summary>
        private void IntentaGuardarDefinicionDocumentoVenta()
        {
            if (!_textoDefinicionDocumentoVentaChanged)
                return;
            if (string.IsNullOrEmpty(txtDefinicionDocumentoVenta.Text))
            {
                MessageBox.Show(TextResources.ErrorDefinicionDocumentoVentaVacio, "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OK);
                txtDefinicionDocumentoVenta.Text = Parameters.Default.DefinicionDocumentoVenta;
                return;
            }
            if (Parameters.Default.DefinicionDocumentoVenta != txtDefinicionDocumentoVenta.Text)
            {
                if (MessageBox.Show(TextResources.QuestionDefinicionDocumentoVenta, "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OKCancel) == MessageBoxResult.OK)
                {
                    Parameters.Default.DefinicionDocumentoVenta = txtDefinicionDocumentoVenta.Text;
                }
                else
                {
                    txtDefinicionDocumentoVenta.Text = Parameters.Default.DefinicionDocumentoVenta;
                }
            }
            _textoDefinicionDocumentoVentaChanged = false;
        }

        /// <summary>
        /// Strips spaces the same way as TextoDefinicionDocumentoVentaChanged, here with
        /// Regex.Replace on a literal space.
        /// </summary>
        private void TextoSerieTicketChanged(object sender, EventArgs e)
        {
            if (txtSerieTicket.Text.Contains(" "))
            {
                var caretIndex = txtSerieTicket.CaretIndex;
                txtSerieTicket.Text = System.Text.RegularExpressions.Regex.Replace(txtSerieTicket.Text, " ", "");
                txtSerieTicket.CaretIndex = caretIndex - 1;
            }
            if (!_loadFinished)
                return;
            _textoSerieTicketChanged = true;
        }

        private void TextoSerieTicketLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            IntentaGuardarSerieTicket();
        }

        /// <summary>
        /// Return saves first. Then OnlyAlphaNumericCharacter marks the key handled unless it is a
        /// letter or Tab, and that includes Return.
        /// </summary>
        private void TextoSerieTicketKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarSerieTicket();
            e = OnlyAlphaNumericCharacter(sender, e);
        }

        /// <summary>
        /// An empty series is accepted, but a non-empty one equal to the corrective ticket series
        /// is refused and the stored value put back. A changed value is stored only on OK. The flag
        /// is cleared only when a value is stored, so after Cancel or unchanged text the next lost
        /// focus or Return checks again.
        /// </summary>
        private void IntentaGuardarSerieTicket()
        {
            if (!_textoSerieTicketChanged)
                return;
            if (!string.IsNullOrEmpty(txtSerieTicket.Text))
            {
                if (txtSerieTicket.Text.Equals(txtSerieTicketRectificativo.Text))
                {
                    MessageBox.Show(TextResources.ErrorSerieTicketRectificativo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK);
                    txtSerieTicket.Text = Parameters.Default.SerieTicket;
                    return;
                }
            }
            if (Parameters.Default.SerieTicket != txtSerieTicket.Text)
            {
                if (MessageBox.Show(TextResources.QuestionSerieTicket, "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == MessageBoxResult.OK)
                {
                    Parameters.Default.SerieTicket = txtSerieTicket.Text;
                    _textoSerieTicketChanged = false;
                    txtSerieTicket.Text = Parameters.Default.SerieTicket;
                }
                else
                {
                    txtSerieTicket.Text = Parameters.Default.SerieTicket;
                }
            }
        }

        /// <summary>
        /// Strips spaces and sets the flag the same way as the ticket series box.
        /// </summary>
        private void TextoSerieTicketRectificativoChanged(object sender, EventArgs e)
        {
            if (txtSerieTicketRectificativo.Text.Contains(" "))
            {
                var caretIndex = txtSerieTicketRectificativo.CaretIndex;
                txtSerieTicketRectificativo.Text = System.Text.RegularExpressions.Regex.Replace(txtSerieTicketRectificativo.Text, " ", "");
                txtSerieTicketRectificativo.CaretIndex = caretIndex - 1;
            }
            if (!_loadFinished)
                return;
            _textoSerieTicketRectificativoChanged = true;
        }

        private void TextoSerieTicketRectificativoLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            IntentaGuardarSerieTicketRectificativo();
        }

        /// <summary>
        /// Return saves first, then the same letter-and-Tab filter applies.
        /// </summary>
        private void TextoSerieTicketRectificativoKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarSerieTicketRectificativo();
            e = OnlyAlphaNumericCharacter(sender, e);
        }

        /// <summary>
        /// Unlike the ticket series, an empty corrective series is refused. This step does not
        /// compare against the ticket series, and it clears its flag after any non-empty check,
        /// whether or not a value was stored.
        /// </summary>
        private void IntentaGuardarSerieTicketRectificativo()
        {
            if (!_textoSerieTicketRectificativoChanged)
                return;
            if (string.IsNullOrEmpty(txtSerieTicketRectificativo.Text))
            {
                MessageBox.Show(TextResources.ErrorSerieTicketRectificativoVacia, "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OK);
                txtSerieTicketRectificativo.Text = Parameters.Default.SerieTicketRectificativo;
                return;
            }
            if (Parameters.Default.SerieTicketRectificativo != txtSerieTicketRectificativo.Text)
            {
                if (MessageBox.Show(TextResources.QuestionSerieTicketRectificativo, "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OKCancel) == MessageBoxResult.OK)
                {
                    Parameters.Default.SerieTicketRectificativo = txtSerieTicketRectificativo.Text;
                }
                else
                {
                    txtSerieTicketRectificativo.Text = Parameters.Default.SerieTicketRectificativo;
                }
            }
            _textoSerieTicketRectificativoChanged = false;
        }

        /// <summary>
        /// Strips spaces and sets the flag the same way as the other series boxes.
        /// </summary>
        private void TextoSeriePresupuestoChanged(object sender, EventArgs e)
        {
            if (txtSeriePresupuesto.Text.Contains(" "))
            {
                var caretIndex = txtSeriePresupuesto.CaretIndex;
                txtSeriePresupuesto.Text = System.Text.RegularExpressions.Regex.Replace(txtSeriePresupuesto.Text, " ", "");
                txtSeriePresupuesto.CaretIndex = caretIndex - 1;
            }
            if (!_loadFinished)
                return;
            _textoSeriePresupuestoChanged = true;
        }

        private void TextoSeriePresupuestoLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            IntentaGuardarSeriePresupuesto();
        }

        /// <summary>
        /// Return saves first, then the same letter-and-Tab filter applies.
        /// </summary>
        private void TextoSeriePresupuestoKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarSeriePresupuesto();
            e = OnlyAlphaNumericCharacter(sender, e);
        }

        /// <summary>
        /// Uses the same confirm-or-restore rule as IntentaGuardarSerieTicket with no content
        /// check, so an empty series can be stored.
        /// </summary>
        private void IntentaGuardarSeriePresupuesto()
        {
            if (!_textoSeriePresupuestoChanged)
                return;
            if (Parameters.Default.SeriePresupuesto != txtSeriePresupuesto.Text)
            {
                if (MessageBox.Show(TextResources.QuestionSeriePresupuesto, "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk)
                    == MessageBoxResult.OK)
                {
                    Parameters.Default.SeriePresupuesto = txtSeriePresupuesto.Text;
                    _textoSeriePresupuestoChanged = false;
                    txtSeriePresupuesto.Text = Parameters.Default.SeriePresupuesto;
                }
                else
                {
                    txtSeriePresupuesto.Text = Parameters.Default.SeriePresupuesto;
                }
            }
        }

        /// <summary>
        /// Every change is stored at once, with no dirty flag, confirmation or load guard.
        /// </summary>
        private void PlantillaSMSChanged(object sender, EventArgs e)
        {
            Parameters.Default.TextoSMS = txtPlantillaSms.Text;
        }

        /// <summary>
        /// Empty or whitespace-only text is never stored, so clearing the box keeps the previous
        /// ticket text.
        /// </summary>
        private void TextoTicketChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtTextoTicket.Text))
                Parameters.Default.TextoTicket = txtTextoTicket.Text;
        }

        /// <summary>
        /// Strips spaces and sets the flag the same way as the other series boxes.
        /// </summary>
        private void TextoSerieFacturaChanged(object sender, EventArgs e)
        {
            if (txtSerieFactura.Text.Contains(" "))
            {
                var caretIndex = txtSerieFactura.CaretIndex;
                txtSerieFactura.Text = System.Text.RegularExpressions.Regex.Replace(txtSerieFactura.Text, " ", "");
                txtSerieFactura.CaretIndex = caretIndex - 1;
            }
            if (!_loadFinished)
                return;
            _textoSerieFacturaChanged = true;
        }

        private void TextoSerieFacturaLostFocus(object sender, EventArgs e)
        {
            if (!_loadFinished)
                return;
            IntentaGuardarSerieFactura();
        }

        /// <summary>
        /// Return saves first, then the same letter-and-Tab filter applies.
        /// </summary>
        private void TextoSerieFacturaKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                IntentaGuardarSerieFactura();
            e = OnlyAlphaNumericCharacter(sender, e);
        }

        /// <summary>
        /// Uses the same rule as IntentaGuardarSeriePresupuesto, for the invoice series.
        /// </summary>
        private void IntentaGuardarSerieFactura()
        {
            if (!_textoSerieFacturaChanged)
                return;
            if (Parameters.Default.SerieFactura != txtSerieFactura.Text)
            {
                if (MessageBox.Show(TextResources.QuestionSerieFactura, "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk)
                    == MessageBoxResult.OK)
                {
                    Parameters.Default.SerieFactura = txtSerieFactura.Text;
                    _textoSerieFacturaChanged = false;
                    txtSerieFactura.Text = Parameters.Default.SerieFactura;
                }
                else
                {
                    txtSerieFactura.Text = Parameters.Default.SerieFactura;
                }
            }
        }

        /// <summary>
        /// Lets only the letter keys A to Z and Tab through; every other key, including digits and
        /// Return, is marked handled. The same KeyEventArgs object is returned.
        /// </summary>
        private KeyEventArgs OnlyAlphaNumericCharacter(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.A && e.Key <= Key.Z) || e.Key == Key.Tab)
                e.Handled = false;
            else
                e.Handled = true;
            return e;
        }

        /// <summary>
        /// Appends the placeholder at the end of the template, not at the caret position.
        /// </summary>
        private void AddFechaClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaSms.Text = txtPlantillaSms.Text + "{cliente:fecha}";
        }

        /// <summary>
        /// Appends the hour placeholder at the end, the same way.
        /// </summary>
        private void AddHoraClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaSms.Text = txtPlantillaSms.Text + "{cliente:hora}";
        }

        /// <summary>
        /// Appends the service placeholder at the end, the same way.
        /// </summary>
        private void AddServicioClick(object sender, RoutedEventArgs e)
        {
            txtPlantillaSms.Text = txtPlantillaSms.Text + "{cliente:servicio}";
        }
    }
}
