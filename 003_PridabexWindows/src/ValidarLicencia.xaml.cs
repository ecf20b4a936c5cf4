/*
 * Runs a four-step licence wizard, and the visible step panel is the only record of which step is
 * current. Forward and Backward find which of gPrimerPaso to gCuartoPaso is visible and swap
 * panels, and the click handlers then call UpdateWizard to restyle the step labels and the back
 * button for the new panel. The radio-button handlers store the user's choice in validateKey,
 * which decides whether step two leads to the licence panel, the activation-code panel or straight
 * to the last step. On the licence and code panels the next button stays disabled until
 * registration or code validation succeeds. Leaving the last step runs the database calls for the
 * choice and closes the dialog through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para ValidarLicencia.xaml
    /// </summary>
    public partial class ValidarLicencia : Window
    {
        /// <summary>
        /// The numeric values matter: Forward's final switch tests validateKey against the literals
        /// 0 to 3, so renumbering these members changes which calls run at the end.
        /// </summary>
        private enum TipoLicencia
        {
            NadaC = 0,
            Licencia = 1,
            Codigo = 2,
            NadaSc = 3
        }

        /// <summary>
        /// Size read right after InitializeComponent. LayoutRoot_SizeChanged divides the current
        /// size by these values to get its scale factors.
        /// </summary>
        double originalWidth;
        double originalHeight;
        /// <summary>
        /// Nullable because it is assigned straight to Window.DialogResult, which is a bool?. It
        /// stays false until the last step's Forward sets it.
        /// </summary>
        bool? isValid = false;

        /// <summary>
        /// Holds a TipoLicencia value as an int. It starts at NadaC (0) and is changed only by the
        /// four radio-button handlers, so a user who never picks an option follows the NadaC path.
        /// </summary>
        private int validateKey = Convert.ToInt32(TipoLicencia.NadaC);

        /// <summary>
        /// Binds both data-entry panels to the given company row and starts the wizard on step one.
        /// </summary>
        public ValidarLicencia(ixsaNex.Pridabex.Data.Entities.EmpresaRow _empresa)
        {
            InitializeComponent();
            // Read after InitializeComponent so the values reflect the size set in the XAML.
            originalWidth = this.Width;
            originalHeight = this.Height;

            gPrimerPaso.Visibility = Visibility.Visible;
            gSegundoPaso.Visibility = Visibility.Hidden;
            gTercerPaso.Visibility = Visibility.Hidden;
            gCuartoPaso.Visibility = Visibility.Hidden;

            // Bindings inside the licence and activation-code panels read from this row.
            // BtRegistrarClick writes instead to the row returned by Service.Sistema.GetEmpresa.
            gLicencia.DataContext = _empresa;
            gCodigoActivacion.DataContext = _empresa;
 
            // Bolds the step-one label and hides the back button for the opening step.
            UpdateWizard();
        }

        /// <summary>
        /// Scales the whole layout with the window instead of reflowing it. For example, a window
        /// sized 600 wide in the XAML and resized to 900 gives xRatio 1.5. Width and height scale
        /// independently, so a resize that is not proportional stretches the content.
        /// </summary>
        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double xRatio = ActualWidth / originalWidth;
            double yRatio = ActualHeight / originalHeight;
            var st = new ScaleTransform(xRatio, yRatio);
            LayoutRoot.LayoutTransform = st;
        }

        /// <summary>
        /// Navigation must come before UpdateWizard, because UpdateWizard styles the labels from
        /// whichever panel is visible after the move.
        /// </summary>
        private void btnAnterior_Click(object sender, RoutedEventArgs e)
        {
            Backward();
            UpdateWizard();
        }

        private void btnSiguiente_Click(object sender, RoutedEventArgs e)
        {
            Forward();
            UpdateWizard();
        }

        /// <summary>
        /// Moves focus to the next key box once this one holds MaxLength characters, so the key can
        /// be typed without tabbing. The same pattern chains the boxes through part five.
        /// </summary>
        private void txtCDKeyPart1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart1.Text.Length.Equals(txtCDKeyPart1.MaxLength))
            {
                txtCDKeyPart2.Focus();
            }
        }

        private void txtCDKeyPart2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart2.Text.Length.Equals(txtCDKeyPart2.MaxLength))
            {
                txtCDKeyPart3.Focus();
            }
        }

        private void txtCDKeyPart3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart3.Text.Length.Equals(txtCDKeyPart3.MaxLength))
            {
                txtCDKeyPart4.Focus();
            }
        }

        private void txtCDKeyPart4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart4.Text.Length.Equals(txtCDKeyPart4.MaxLength))
            {
                txtCDKeyPart5.Focus();
            }
        }

        /// <summary>
        /// Checks the panels in order and acts on the first visible one. On step one it stays on
        /// step one. Going back from steps two and three re-enables the next button, which the
        /// licence and code panels disable.
        /// </summary>
        public void Backward()
        {
            if (gPrimerPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Visible;
                gSegundoPaso.Visibility = Visibility.Hidden;
                gTercerPaso.Visibility = Visibility.Hidden;
                gCuartoPaso.Visibility = Visibility.Hidden;
                btnSiguiente.IsEnabled = true;
            }
            else if (gSegundoPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Visible;
                gSegundoPaso.Visibility = Visibility.Hidden;
                gTercerPaso.Visibility = Visibility.Hidden;
                gCuartoPaso.Visibility = Visibility.Hidden;
                btnSiguiente.IsEnabled = true;
            }
            else if (gTercerPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Hidden;
                gSegundoPaso.Visibility = Visibility.Visible;
                gTercerPaso.Visibility = Visibility.Hidden;
                gCuartoPaso.Visibility = Visibility.Hidden;
                btnSiguiente.IsEnabled = true;
            }
            else if (gCuartoPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Hidden;
                gSegundoPaso.Visibility = Visibility.Hidden;
                gTercerPaso.Visibility = Visibility.Visible;
                gCuartoPaso.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Advances one step, except that step two can jump to step four and step four finishes the
        /// wizard instead of moving.
        /// </summary>
        public void Forward()
        {
            // Step one has no input to check, so it always advances.
            if (gPrimerPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Hidden;
                gSegundoPaso.Visibility = Visibility.Visible;
                gTercerPaso.Visibility = Visibility.Hidden;
                gCuartoPaso.Visibility = Visibility.Hidden;
            }
            else if (gSegundoPaso.Visibility == Visibility.Visible)
            {
                // The Licencia choice shows step three with the licence panel. Next stays disabled
                // until BtRegistrarClick registers successfully.
                if (validateKey == Convert.ToInt32(TipoLicencia.Licencia))
                {
                    gPrimerPaso.Visibility = Visibility.Hidden;
                    gSegundoPaso.Visibility = Visibility.Hidden;
                    gTercerPaso.Visibility = Visibility.Visible;
                    gCuartoPaso.Visibility = Visibility.Hidden;
                    gLicencia.Visibility = Visibility.Visible;
                    gCodigoActivacion.Visibility = Visibility.Hidden;
                    btnSiguiente.IsEnabled = false;
                }
                else if (validateKey == Convert.ToInt32(TipoLicencia.Codigo))
                {
                    // Works like the licence path but shows the activation-code panel, which
                    // BtnValidarCodigoClick unlocks.
                    gPrimerPaso.Visibility = Visibility.Hidden;
                    gSegundoPaso.Visibility = Visibility.Hidden;
                    gTercerPaso.Visibility = Visibility.Visible;
                    gCuartoPaso.Visibility = Visibility.Hidden;
                    gLicencia.Visibility = Visibility.Hidden;
                    gCodigoActivacion.Visibility = Visibility.Visible;
                    btnSiguiente.IsEnabled = false;
                }
                else
                {
                   
                    // NadaC and NadaSc have nothing to enter, so step three is skipped and the
                    // next button gets the finish caption.
                    gPrimerPaso.Visibility = Visibility.Hidden;
                    gSegundoPaso.Visibility = Visibility.Hidden;
                    gTercerPaso.Visibility = Visibility.Hidden;
                    gCuartoPaso.Visibility = Visibility.Visible;
                    btnSiguiente.Content = Localization.TextResources.Finalizar;
                }
            }
            else if (gTercerPaso.Visibility == Visibility.Visible)
            {
                gPrimerPaso.Visibility = Visibility.Hidden;
                gSegundoPaso.Visibility = Visibility.Hidden;
                gTercerPaso.Visibility = Visibility.Hidden;
                gCuartoPaso.Visibility = Visibility.Visible;
                btnSiguiente.Content = Localization.TextResources.Finalizar;
            }
            else
            {
                // On leaving step four, runs the calls for the chosen option and closes the window
                // by setting DialogResult.
                switch (validateKey)
                {
                    // NadaC calls CreateBackupActualization and then Init, in that order, before
                    // reporting success.
                    case 0:
                        ixsaNex.Pridabex.Biz.DBCEManager.CreateBackupActualization();
                        ixsaNex.Pridabex.Biz.DBCEManager.Init();
                        isValid = true;
                        break;
                    // Licencia and Codigo both end with DoUpdateDB. The licence or code itself was
                    // already handled on step three.
                    case 1:
                        Source.CustomizeMain.DoUpdateDB();
                        isValid = true;
                        break;
                    case 2:
                        Source.CustomizeMain.DoUpdateDB();
                        isValid = true;
                        break;
                    // NadaSc makes no database calls and returns a false dialog result.
                    case 3:
                        isValid = false;
                        break;
                }

                // Setting DialogResult on a window opened with ShowDialog closes it and hands this
                // value to the caller.
                DialogResult = isValid;
            }
        }

        /// <summary>
        /// Only restyles the wizard: it reads which panel is visible and does not change the step.
        /// The back button is hidden on the first and last steps.
        /// </summary>
        public void UpdateWizard()
        {
            if (this.gPrimerPaso.Visibility == Visibility.Visible)
            {
                lbPrimerPaso.FontWeight = FontWeights.Bold;
                lbSegundoPaso.FontWeight = FontWeights.Normal;
                lbTercerPaso.FontWeight = FontWeights.Normal;
                lbCuartoPaso.FontWeight = FontWeights.Normal;
                btnAnterior.Visibility = Visibility.Hidden;
            }
            else if (gSegundoPaso.Visibility == Visibility.Visible)
            {
                lbSegundoPaso.FontWeight = FontWeights.Bold;
                lbPrimerPaso.FontWeight = FontWeights.Normal;
                lbTercerPaso.FontWeight = FontWeights.Normal;
                lbCuartoPaso.FontWeight = FontWeights.Normal;
                btnAnterior.Visibility = Visibility.Visible;
            }
            else if (gTercerPaso.Visibility == Visibility.Visible)
            {
                lbTercerPaso.FontWeight = FontWeights.Bold;
                lbSegundoPaso.FontWeight = FontWeights.Normal;
                lbPrimerPaso.FontWeight = FontWeights.Normal;
                lbCuartoPaso.FontWeight = FontWeights.Normal;
                btnAnterior.Visibility = Visibility.Visible;
            }
            else
            {
                lbCuartoPaso.FontWeight = FontWeights.Normal;
                lbSegundoPaso.FontWeight = FontWeights.Normal;
                lbTercerPaso.FontWeight = FontWeights.Normal;
                lbCuartoPaso.FontWeight = FontWeights.Bold;
                btnAnterior.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns true only when the name has more than 5 characters (6 or more), the CIF at least
        /// 9, the address is not empty and each of the five key parts has exactly 5 characters.
        /// Town, phone, city and postal code are not checked.
        /// </summary>
        private Boolean DatosCorrectosLicencia()
        {
            if (!string.IsNullOrEmpty(txtNombre.Text) && (!string.IsNullOrEmpty(txtCif.Text)) && !string.IsNullOrEmpty(txtDireccion.Text) &&
                 (txtNombre.Text.Length > 5) && (txtCif.Text.Length >= 9) &&
                (!string.IsNullOrEmpty(txtCDKeyPart1.Text)) && (txtCDKeyPart1.Text.Length == 5) && (!string.IsNullOrEmpty(txtCDKeyPart2.Text)) && (txtCDKeyPart2.Text.Length == 5) &&
                (!string.IsNullOrEmpty(txtCDKeyPart3.Text)) && (txtCDKeyPart3.Text.Length == 5) && (!string.IsNullOrEmpty(txtCDKeyPart4.Text)) && (txtCDKeyPart4.Text.Length == 5) &&
           (!string.IsNullOrEmpty(txtCDKeyPart5.Text)) && (txtCDKeyPart5.Text.Length == 5))
                return true;
            return false;
        }
        /// <summary>
        /// Requires a non-empty name, a non-empty CIF and a code of exactly 32 characters. The name
        /// is checked here but is not sent by BtnValidarCodigoClick.
        /// </summary>
        private Boolean DatosCorrectosCodigo()
        {
            if (!string.IsNullOrEmpty(txtNombreCodigo.Text) && (!string.IsNullOrEmpty(txtCifCodigo.Text)) && !string.IsNullOrEmpty(txtCodigo.Text)&&(txtCodigo.Text.Length==32))
                return true;
            return false;
        }

        /// <summary>
        /// Checks the form, registers the company with the assembled key and unlocks the next step
        /// only on success.
        /// </summary>
        private void BtRegistrarClick(object sender, RoutedEventArgs e)
        {
            if (DatosCorrectosLicencia())
            {
                try
                {
                    // Joins the five parts with hyphens. Five 5-character parts give a
                    // 29-character key, for example ABCDE-ABCDE-ABCDE-ABCDE-ABCDE.
                    var licencia = string.Format("{0}-{1}-{2}-{3}-{4}", txtCDKeyPart1.Text, txtCDKeyPart2.Text, txtCDKeyPart3.Text, txtCDKeyPart4.Text, txtCDKeyPart5.Text);

                    // The text-box values are copied onto the row fetched here, replacing the
                    // fields it held.
                    var empresa = Service.Sistema.GetEmpresa();
                    empresa.Nombre = txtNombre.Text;
                    empresa.Poblacion = txtPoblacion.Text;
                    empresa.Telefono = txtTelefono.Text;
                    empresa.Cif = txtCif.Text;
                    empresa.Ciudad = txtCiudad.Text;
                    empresa.Direccion = txtDireccion.Text;
                    empresa.Cp = txtCodPostal.Text;
                    // Register receives the updated row together with the hyphenated key, and its
                    // boolean result alone decides which message follows.
                    if (Service.Licensing.Register(empresa, licencia))
                    {
                        MessageBoxPridaBex.Show(Localization.TextResources.InfoRegistro,
                                      "Pridabex",
                                      System.Windows.Forms.MessageBoxButtons.OK,
                                      System.Windows.Forms.MessageBoxIcon.Information);
                        // Stored only after Register returns true. A rejected or throwing
                        // registration leaves Parameters.Default.License unchanged.
                        Parameters.Default.License = licencia;

                        btnSiguiente.IsEnabled = true;
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro,
                                      "Pridabex",
                                      System.Windows.Forms.MessageBoxButtons.OK,
                                      System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
                catch (Exception)
                {
                    // Any exception from fetching the company or registering shows the same
                    // message as a rejected registration, and the next button stays disabled.
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro,
                                  "Pridabex",
                                  System.Windows.Forms.MessageBoxButtons.OK,
                                  System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                // ErrorRegistro2 reports incomplete or malformed input, while ErrorRegistro
                // reports a failed attempt.
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro2,
                                        "Pridabex",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            
        }

        /// <summary>
        /// Each radio handler only records the choice. Its effect comes when Forward leaves step
        /// two.
        /// </summary>
        private void RbNoChecked(object sender, RoutedEventArgs e)
        {
            validateKey = Convert.ToInt32(TipoLicencia.NadaC);
        }

        private void RbLicenciaChecked(object sender, RoutedEventArgs e)
        {
            validateKey = Convert.ToInt32(TipoLicencia.Licencia);
        }

        private void RbCodigoChecked(object sender, RoutedEventArgs e)
        {
            validateKey = Convert.ToInt32(TipoLicencia.Codigo);
        }

        private void RbNadaChecked(object sender, RoutedEventArgs e)
        {
            validateKey = Convert.ToInt32(TipoLicencia.NadaSc);
        }
        /// <summary>
        /// Sends the CIF and the 32-character code to Service.Licensing.UpgradeCode. Unlike
        /// registration, nothing is stored locally on success; the only change is that the next
        /// button is enabled.
        /// </summary>
        private void BtnValidarCodigoClick(object sender, RoutedEventArgs e)
        {
            if (DatosCorrectosCodigo())
            {
                try
                {
                    if (Service.Licensing.UpgradeCode(txtCifCodigo.Text, txtCodigo.Text))
                    {
                        MessageBoxPridaBex.Show(Localization.TextResources.ValidationCodeOK,
                                     "Pridabex",
                                     System.Windows.Forms.MessageBoxButtons.OK,
                                     System.Windows.Forms.MessageBoxIcon.Information);

                        btnSiguiente.IsEnabled = true;
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro,
                                      "Pridabex",
                                      System.Windows.Forms.MessageBoxButtons.OK,
                                      System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
                catch (Exception)
                {
                    // An exception is reported like a rejected code, and the next button stays
                    // disabled.
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro,
                                  "Pridabex",
                                  System.Windows.Forms.MessageBoxButtons.OK,
                                  System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorRegistro2,
                                        "Pridabex",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

        }
    }
}
