/*
 * Shows the company record and a five-part license key, and lets the user register the license or
 * save the company data. The constructor loads the company row from Service.Sistema, binds it to
 * grdEmpresa, and picks the mode. The page opens editable when Service.Licensing reports no valid
 * license. Otherwise it opens read-only, with the stored key split across the five boxes.
 * _modificando is the shared mode flag, and each change to it is followed by UpdateControlsMode,
 * which applies it to the text boxes and the register button caption.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Empresa.xaml
    /// </summary>
    public partial class Empresa : Page
    {
        /// <summary>
        /// Company row loaded at construction and reloaded after a successful registration;
        /// DatosCorrectos validates its fields and Register receives it.
        /// </summary>
        EmpresaRow _empresa = null;
        /// <summary>
        /// True while the fields and key boxes are editable; btRegistrar_Click uses it to choose
        /// between registering and asking to enter edit mode.
        /// </summary>
        bool _modificando = false;

        public Empresa()
        {
            InitializeComponent();

            _empresa = Service.Sistema.GetEmpresa();

            // DatosCorrectos and btAceptar_Click read the company data from this object, not from
            // the text boxes.
            grdEmpresa.DataContext = _empresa;

            // An invalid license opens the page in edit mode so the user can register at once; the
            // stored key is only shown when the license is valid.
            if (!Service.Licensing.IsValid())
            {
                _modificando = true;
            }
            else if (Pridabex.Windows.Parameters.Default.License != String.Empty)
            {
                // The stored key is expected as five dash-separated groups, e.g.
                // "11111-22222-33333-44444-55555" gives one group per box; any other count of
                // parts leaves all boxes empty.
                string[] licenseParts = Pridabex.Windows.Parameters.Default.License.Split('-');

                if (licenseParts.Length == 5)
                {
                    txtCDKeyPart1.Text = licenseParts[0];
                    txtCDKeyPart2.Text = licenseParts[1];
                    txtCDKeyPart3.Text = licenseParts[2];
                    txtCDKeyPart4.Text = licenseParts[3];
                    txtCDKeyPart5.Text = licenseParts[4];
                }
            }

            // Runs after _modificando is decided so the controls start in the matching mode.
            UpdateControlsMode();
        }

        /// <summary>
        /// The same button both enters edit mode and submits: in read-only mode it asks for
        /// confirmation and unlocks the fields; in edit mode it validates, builds the key and calls
        /// Service.Licensing.Register.
        /// </summary>
        private void btRegistrar_Click(object sender, RoutedEventArgs e)
        {
            if (_modificando)
            {
                if (DatosCorrectos())
                {
                    try
                    {
                        // Rejoins the five boxes with dashes, the same layout the constructor
                        // splits the stored license from.
                        string sn = string.Format("{0}-{1}-{2}-{3}-{4}", txtCDKeyPart1.Text, txtCDKeyPart2.Text, txtCDKeyPart3.Text, txtCDKeyPart4.Text, txtCDKeyPart5.Text);
                        if (Service.Licensing.Register(_empresa, sn))
                        {
                            // On success the row is reloaded and the page returns to read-only
                            // mode before the two information messages are shown.
                            _empresa = Service.Sistema.GetEmpresa();

                            _modificando = false;
                            UpdateControlsMode();

                            MessageBoxPridaBex.Show(TextResources.InfoRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            MessageBoxPridaBex.Show(TextResources.InfoReiniciar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBoxPridaBex.Show(TextResources.ErrorRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from registration is reported with the same message as a
                        // rejected key.
                        MessageBoxPridaBex.Show(TextResources.ErrorRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    // Reached when DatosCorrectos fails; nothing is sent for registration.
                    MessageBoxPridaBex.Show(TextResources.ErrorRegistro2, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                MessageBoxResult result = MessageBoxPridaBex.Show(TextResources.QuestionRegistro, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

                if (result == MessageBoxResult.Yes)
                {
                    _modificando = true;
                    UpdateControlsMode();
                }
            }
        }

        /// <summary>
        /// Saves the bound company row through Service.Centro.AddEmpresa whatever _modificando or
        /// the license state is; any exception shows ErrorRegistro3 and leaves the page as it is.
        /// </summary>
        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Service.Centro.AddEmpresa(grdEmpresa.DataContext as EmpresaRow);
                MessageBoxPridaBex.Show(TextResources.InfoRegistro2, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorRegistro3, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        private void UpdateControlsMode()
        {
            bool bReadOnly = false;

            // Editable exactly when _modificando is true; the button caption names the action a
            // click will take: Registrar in edit mode, Modificar otherwise.
            bReadOnly = (_modificando) ? false : true;

            txtNombre.IsReadOnly = bReadOnly;
            txtDireccion.IsReadOnly = bReadOnly;
            txtCodPostal.IsReadOnly = bReadOnly;
            txtCiudad.IsReadOnly = bReadOnly;
            txtPoblacion.IsReadOnly = bReadOnly;
            txtTelefono.IsReadOnly = bReadOnly;
            txtCif.IsReadOnly = bReadOnly;

            txtCDKeyPart1.IsReadOnly = bReadOnly;
            txtCDKeyPart2.IsReadOnly = bReadOnly;
            txtCDKeyPart3.IsReadOnly = bReadOnly;
            txtCDKeyPart4.IsReadOnly = bReadOnly;
            txtCDKeyPart5.IsReadOnly = bReadOnly;

            btRegistrar.Content = (_modificando) ? TextResources.Registrar : TextResources.Modificar;
        }

        /// <summary>
        /// Requires Nombre, Cif and Direccion set, Nombre longer than 5 characters, Cif at least 9,
        /// and each key box exactly 5 characters. For example a Nombre of "Acme" (4) fails while
        /// "Acme SL" (7) passes; an empty box fails before its length is read.
        /// </summary>
        private bool DatosCorrectos()
        {
            EmpresaRow empresa = _empresa;

            return !string.IsNullOrEmpty(empresa.Nombre)
                && !string.IsNullOrEmpty(empresa.Cif)
                && !string.IsNullOrEmpty(empresa.Direccion)
                && empresa.Nombre.Length > 5
                && empresa.Cif.Length >= 9
                && !string.IsNullOrEmpty(txtCDKeyPart1.Text) && txtCDKeyPart1.Text.Length == 5
                && !string.IsNullOrEmpty(txtCDKeyPart2.Text) && txtCDKeyPart2.Text.Length == 5
                && !string.IsNullOrEmpty(txtCDKeyPart3.Text) && txtCDKeyPart3.Text.Length == 5
                && !string.IsNullOrEmpty(txtCDKeyPart4.Text) && txtCDKeyPart4.Text.Length == 5
                && !string.IsNullOrEmpty(txtCDKeyPart5.Text) && txtCDKeyPart5.Text.Length == 5;
        }

        /// <summary>
        /// Moves focus to the next key box once this one reaches its MaxLength, so the key can be
        /// typed in one go.
        /// </summary>
        private void txtCDKeyPart1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart1.Text.Length.Equals(txtCDKeyPart1.MaxLength))
                txtCDKeyPart2.Focus();
        }

        private void txtCDKeyPart2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart2.Text.Length.Equals(txtCDKeyPart2.MaxLength))
                txtCDKeyPart3.Focus();
        }

        private void txtCDKeyPart3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart3.Text.Length.Equals(txtCDKeyPart3.MaxLength))
                txtCDKeyPart4.Focus();
        }

        /// <summary>
        /// Last forward step: focus lands on the fifth box, which has no handler of its own.
        /// </summary>
        private void txtCDKeyPart4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCDKeyPart4.Text.Length.Equals(txtCDKeyPart4.MaxLength))
                txtCDKeyPart5.Focus();
        }
    }
}
