/*
 * Manages two catalogue lists, categories and classes, where the user can add entries, rename them
 * in place and set or clear a photo for the selected entry. The private field _elementTypeSelected
 * records which list the user last clicked, and it decides which list and table the shared photo
 * control and its delete command act on. Each change is written through the Service layer by
 * table, column and key, and new or renamed entries are also pushed into CatalogoCache. After a
 * change, the list is reloaded, which clears its selection, and then RefreshFoto runs, so the
 * photo shown matches the new state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.ComponentModel;
using System.Globalization;

namespace Pridabex.Windows
{
    public partial class Familias : INotifyPropertyChanged
    {
        /// <summary>
        /// Name held by a category row's edit box when it gained focus; the LostFocus handler
        /// compares against it to detect a real edit.
        /// </summary>
        private string _categoriaName;
        private string _claseName;
        /// <summary>
        /// Decides which list the photo control and the delete-image command work on; it starts as
        /// Ninguno.
        /// </summary>
        private ElementTypeSelected _elementTypeSelected;
        private string _searchText;

        /// <summary>
        /// Bound in the view; the SelectionChanged handlers set it to the selected row's name and
        /// raise PropertyChanged, so the binding refreshes.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public Familias()
        {
            // InitializeComponent must run first because every later step touches named controls
            // such as lstCategoria and foto.
            InitializeComponent();
            InitCommandBinding();
            RefreshCategoria();
            RefreshClase();
            _elementTypeSelected = ElementTypeSelected.Ninguno;
            // With the state set to Ninguno, RefreshFoto takes its default branch, so the window
            // opens showing the placeholder image with the photo control disabled.
            RefreshFoto();
        }

        private void InitCommandBinding()
        {
            // Routes the photo control's EliminarImagen command to this window, so the window
            // decides whether deletion is allowed and performs it for the active list.
            var delectarBinding = new CommandBinding(
                                        Controls.Photo.EliminarImagen,
                                        EliminarImagenCommandHandler,
                                        EliminarImagenCanExecuteHandler);
            CommandBindings.Add(delectarBinding);
        }

        private void EliminarImagenCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing changes unless the user answers Yes.
            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteImage, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                return;
            switch (_elementTypeSelected)
            {
                case ElementTypeSelected.Categoria:
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // Shows the placeholder right away, because the refresh that follows finds no
                    // selection and leaves the image as it is.
                    bitmap.UriSource = new Uri(@"/IMGS/Iconos/ProductoSinFoto.png", UriKind.Relative);
                    bitmap.EndInit();

                    foto.Image = bitmap;
                    var row = lstCategoria.SelectedItem as CategoriaRow;
                    // Writing null to the Foto column removes the stored image for this category's
                    // ID.
                    Service.Common.Update("Categoria",
                                    "Foto",
                                    null,
                                    "CategoriaID", row.CategoriaID);
                    
                    // Reloading clears the selection, so the RefreshFoto that follows finds no row
                    // in its Categoria branch and keeps the placeholder set above.
                    RefreshCategoria();
                    RefreshFoto();
                    break;
                case ElementTypeSelected.Clase:
                    var bitmap1 = new BitmapImage();
                    bitmap1.BeginInit();
                    bitmap1.UriSource = new Uri(@"/IMGS/Iconos/ProductoSinFoto.png", UriKind.Relative);
                    bitmap1.EndInit();

                    foto.Image = bitmap1;
                    var r = lstClase.SelectedItem as ClaseRow;
                    Service.Common.Update("Clase",
                                    "Foto",
                                    null,
                                    "claseID", r.ClaseID);

                    RefreshClase();
                    RefreshFoto();
                    break;
            }
        }

        private void EliminarImagenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deletion is enabled only when a row is selected in the active list and that row has
            // a Foto. In the Ninguno state, neither case sets CanExecute, so it keeps its default
            // of false.
            switch (_elementTypeSelected)
            {
                case ElementTypeSelected.Categoria:
                    var row = lstCategoria.SelectedItem as CategoriaRow;
                    if (row != null)
                        e.CanExecute = row.Foto != null;
                    else
                        e.CanExecute = false;
                    break;
                case ElementTypeSelected.Clase:
                    var r = lstClase.SelectedItem as ClaseRow;
                    if (r != null)
                        e.CanExecute = r.Foto != null;
                    else
                        e.CanExecute = false;
                    break;
            }
        }

        private void RefreshCategoria()
        {
            // Assigning a fresh collection and then clearing the selection means any photo shown
            // for the old selection no longer matches a selected row.
            this.lstCategoria.ItemsSource = Service.Catalogo.GetAllCategoria();
            lstCategoria.SelectedItem = null;
        }

        private void RefreshClase()
        {
            lstClase.ItemsSource = Service.Catalogo.GetAllClase();

            lstClase.SelectedItem = null;
        }

        private void RefreshFoto()
        {

            // Each list's branch sets the image only when its list has a selected row. With no
            // selected row, it breaks without touching foto, and only the Ninguno state shows the
            // placeholder and disables the control.
            switch (_elementTypeSelected)
            {
                case ElementTypeSelected.Categoria:
                    var converter = new CategoriaFotoConverter();
                    var row = lstCategoria.SelectedItem as CategoriaRow;
                    if (row != null)
                    {
                        var key = new CategoriaRowKey()
                        {
                            CategoriaID = row.CategoriaID
                        };
                        row = Service.Catalogo.GetCategoria(key);//just in case the collection weren't updated with the last changes

                        // The "/" passed as the converter parameter is given to
                        // CategoriaFotoConverter together with the re-read row, and the result is
                        // cast to BitmapSource.
                        foto.Image = (BitmapSource)converter.Convert(row, null, @"/", CultureInfo.CurrentCulture);
                        foto.IsEnabled = true;
                        return;
                    }
                    break;
                case ElementTypeSelected.Clase:
                    var converter1 = new ClaseFotoConverter();
                    var row1 = lstClase.SelectedItem as ClaseRow;
                    if (row1 != null)
                    {
                        var key = new ClaseRowKey()
                        {
                            ClaseID = row1.ClaseID
                        };
                        row1 = Service.Catalogo.GetClase(key);//just in case the collection weren't updated with the last changes

                        foto.Image = (BitmapSource)converter1.Convert(row1, null, @"/", CultureInfo.CurrentCulture);
                        foto.IsEnabled = true;
                        return;
                    }
                    break;

                default:
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(@"/IMGS/Iconos/ProductoSinFoto.png", UriKind.Relative);
                    bitmap.EndInit();

                    foto.Image = bitmap;
                    foto.IsEnabled = false;
                    break;
            }
        }

        private void BtAceptarCategoriaClick(object sender, RoutedEventArgs e)
        {
            GuardarCategoria();
        }

        private void TxtCategoriaPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GuardarCategoria();
            }
        }
        private void GuardarCategoria()
        {
            // IsNullOrEmpty is checked before Length so that a null Text is never read. Names need
            // at least three characters, so "ab" is rejected with a warning and "abc" is saved.
            if (!string.IsNullOrEmpty(txtCategoria.Text) && txtCategoria.Text.Length > 2)
            {
                CategoriaRowKey ckey;
                var r = new CategoriaRow
                {
                    Nombre = txtCategoria.Text,
                };
                // The service returns the new key through the out parameter; its ID is copied onto
                // the row before caching, so the cache entry carries the database ID.
                Service.Catalogo.AddCategoria(r, out ckey);
                r.CategoriaID = ckey.CategoriaID;
                CatalogoCache.AddCategoria(r);
                txtCategoria.Text = string.Empty;
                // Resetting to Ninguno makes RefreshFoto show the placeholder, since the reload
                // below also clears the selection.
                _elementTypeSelected = ElementTypeSelected.Ninguno;
                RefreshCategoria();
                RefreshFoto();
            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorLonguitudInferior, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            // Focus returns to the input box whether or not the save happened, so the user can
            // type again straight away.
            txtCategoria.Focus();
        }

        private void BtAceptarClaseClick(object sender, RoutedEventArgs e)
        {
            GuardarClase();
        }

        private void TxtClasePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GuardarClase();
            }
        }

        private void GuardarClase()
        {
            // Follows the same rule as categories: at least three characters, or the warning is
            // shown.
            if (!string.IsNullOrEmpty(txtClase.Text) && txtClase.Text.Length > 2)
            {
                ClaseRowKey ckey;
                var r = new ClaseRow
                {
                    Nombre = txtClase.Text,
                };
                Service.Catalogo.AddClase(r, out ckey);
                r.ClaseID = ckey.ClaseID;
                CatalogoCache.AddClase(r);
                txtClase.Text = string.Empty;
                _elementTypeSelected = ElementTypeSelected.Ninguno;
                RefreshClase();
                RefreshFoto();
            }
            else
            {
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorLonguitudInferior, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            txtClase.Focus();
        }

        /// <summary>
        /// Ninguno is the state at startup and after each save; it means no list is active for the
        /// photo control.
        /// </summary>
        private enum ElementTypeSelected
        {
            Categoria,
            Clase,
            Ninguno
        }

        private void ActualizacionCatMouseUp(object sender, RoutedEventArgs e)
        {
            // Clicking in the category list makes it the target of later photo loads, saves and
            // deletes.
            _elementTypeSelected = ElementTypeSelected.Categoria;
            RefreshFoto();
        }

        private void TxtActualizacionCatGotFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt != null)
            {
                // Records the text before editing starts, so LostFocus can tell whether the name
                // changed.
                _categoriaName = txt.Text;
            }
        }

        private void ActualizacionClaMouseUp(object sender, RoutedEventArgs e)
        {
            _elementTypeSelected = ElementTypeSelected.Clase;
            RefreshFoto();
        }

        private void TxtActualizacionClaGotFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt != null)
            {
                _claseName = txt.Text;
            }
        }

        private void TxtActualizacionCatLostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt == null)
                return;
            // Only a changed name is written; leaving the box without editing does nothing.
            if (txt.Text != _categoriaName)
            {
                var row = txt.DataContext as CategoriaRow;
                // The value written is row.Nombre from the box's DataContext, not txt.Text, so it
                // depends on the binding having already updated the row.
                Service.Common.Update("Categoria",
                                "Nombre",
                                row.Nombre,
                                "CategoriaID", row.CategoriaID);
                
                // The cached category, when present, receives the same name so that other views
                // reading CatalogoCache see the rename.
                var cat = CatalogoCache.GetCategoriaById(row.CategoriaID);
                if (cat != null)
                {
                    cat.Nombre = row.Nombre;
                    _categoriaName = row.Nombre;
                }
            }
        }

        private void TxtActualizacionClaLostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            if (txt == null)
                return;
            if (txt.Text != _claseName)
            {
                var row = txt.DataContext as ClaseRow;
                Service.Common.Update("Clase",
                                "Nombre",
                                row.Nombre,
                                "ClaseID", row.ClaseID);
                
                var cla = CatalogoCache.GetClaseById(row.ClaseID);
                if (cla != null)
                    cla.Nombre = row.Nombre;
                _claseName = row.Nombre;
            }
        }

        private void FotoImageChanged(object sender, RoutedPropertyChangedEventArgs<BitmapSource> e)
        {
            // Any image whose string form contains the placeholder path is ignored, so showing the
            // placeholder never writes to the database or shows the delete button.
            if (e.NewValue.ToString().IndexOf(@"/IMGS/Iconos/ProductoSinFoto.png") == -1)
            {
                foto.IsVisibleEliminarImagen = Visibility.Visible;
                // ImageArrayConverter.ConvertBack turns the displayed BitmapSource into the value
                // stored in the Foto column of the selected row's table.
                var imageConverter = new ImageArrayConverter();
                switch (_elementTypeSelected)
                {
                    case ElementTypeSelected.Categoria:
                        var row = lstCategoria.SelectedItem as CategoriaRow;
                        // With no selected row there is no key to update, so the image is not
                        // saved.
                        if (row == null)
                            break;
                        Service.Common.Update("Categoria",
                                        "Foto",
                                        imageConverter.ConvertBack(foto.Image, null, null , CultureInfo.CurrentCulture),
                                        "CategoriaID", row.CategoriaID);

                        break;
                    case ElementTypeSelected.Clase:
                        var r = lstClase.SelectedItem as ClaseRow;
                        if (r == null)
                            break;
                        Service.Common.Update("Clase",
                                        "Foto",
                                        imageConverter.ConvertBack(foto.Image, null, null , CultureInfo.CurrentCulture),
                                        "ClaseID", r.ClaseID);

                        break;
                }
            }
        }

        private void CategoriaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, for example after a list reload, leaves SearchText unchanged.
            if(lstCategoria.SelectedItem == null)
                return;

            var f = (CategoriaRow)lstCategoria.SelectedItem;
            SearchText = f.Nombre;
        }

        private void ClaseSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstClase.SelectedItem == null)
                return;

            var f = (ClaseRow)lstClase.SelectedItem;
            SearchText = f.Nombre;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing has subscribed to
            // PropertyChanged.
            if (PropertyChanged == null)
                return;
            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
