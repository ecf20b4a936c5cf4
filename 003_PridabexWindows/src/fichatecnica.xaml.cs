/*
 * Maintains a list of automatic technical-sheet concepts: the user adds a concept by name and can
 * rename existing ones in place. Each new concept is saved through Service.Catalogo with
 * Automatico set to true, and then the list is reloaded from the service. Renames are detected by
 * comparing the edit box's text on focus loss with the text it held when it gained focus, and they
 * are written through Service.Common.Update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.ComponentModel;

namespace Pridabex.Windows
{
    public partial class FichaTecnica : INotifyPropertyChanged
    {
        /// <summary>
        /// Text held by a concept's edit box when it gained focus; it is the baseline for detecting
        /// a rename.
        /// </summary>
        private string _FichaName;
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public FichaTecnica()
        {
            InitializeComponent();
            InitCommandBinding();
            RefreshFichas();
        }

        private void InitCommandBinding()
        {
            
        }

        
        private void RefreshFichas()
        {
            // Reloads only the concepts the service returns as automatic and clears the selection.
            this.lstFichas.ItemsSource = Service.Sistema.GetAllFichaTecnicoConceptoAutomatico();
            lstFichas.SelectedItem = null;
        }

        private void BtAceptarFichaClick(object sender, RoutedEventArgs e)
        {
            GuardarFicha();

        }

        private void TxtFichaPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GuardarFicha();
            }
        }
        private void GuardarFicha()
        {
            // Names shorter than three characters are rejected with a warning; the null check
            // comes before Length is read.
            if (!string.IsNullOrEmpty(txtFicha.Text) && txtFicha.Text.Length > 2)
            {
                FichaTecnicoConceptoRowKey ckey;
                var r = new FichaTecnicoConceptoRow
                {
                    Nombre = txtFicha.Text,
                    Automatico = true
                };
                Service.Catalogo.AddFichaTecnicoConcepto(r, out ckey);
                r.FichaTecnicoConceptoID = ckey.FichaTecnicoConceptoID;
                txtFicha.Text = string.Empty;
               RefreshFichas();

            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorLonguitudInferior, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            txtFicha.Focus();
        }

       
        private void ActualizacionCatMouseUp(object sender, RoutedEventArgs e)
        {
        }

        private void TxtActualizacionCatGotFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt != null)
            {
                _FichaName = txt.Text;
            }
        }
        private void TxtActualizacionCatLostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt == null)
                return;
            // Only a changed name is saved, and a DataContext that is not a
            // FichaTecnicoConceptoRow ends the handler without an update.
            if (txt.Text != _FichaName)
            {
                var row = txt.DataContext as FichaTecnicoConceptoRow;
                if (row == null)
                    return;
                // Writes row.Nombre, the bound row's value, into the Nombre column for this
                // concept's ID.
                Service.Common.Update("FichaTecnicoConcepto",
                                "Nombre",
                                row.Nombre,
                                "FichaTecnicoConceptoID", row.FichaTecnicoConceptoID);
            }
        }

        private void FichaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstFichas.SelectedItem == null)
                return;

            // Copies the selected concept's name into SearchText, which raises PropertyChanged for
            // the view's binding.
            var f = (FichaTecnicoConceptoRow)lstFichas.SelectedItem;
            SearchText = f.Nombre;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;
            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
