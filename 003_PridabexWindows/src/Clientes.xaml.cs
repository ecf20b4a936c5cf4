/*
 * Shows a client record as a tab control plus three toggle buttons that act as one choice. The
 * constructor loads the XAML, initializes the cache with null, hides the technical and comments
 * lists and then marks the control as loaded. Changing tabs switches which of two photo grids is
 * visible. Checking a toggle button unchecks the other two and shows only its own panel.
 */
using Pridabex.Biz;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controller;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pridabex.Windows
{
    /// <summary>
    /// Ficha de clientes.
    /// </summary>
    public partial class Clientes : UserControl
    {
        /// <summary>
        /// Readonly, so it is set only in the constructors; until then TbtViewChecked ignores
        /// Checked events, such as any raised while InitializeComponent runs.
        /// </summary>
        private readonly bool _loadComplete;
        private ClienteController _controller;
        /// <summary>
        /// Cleared when tab index 3 is selected; nothing else in this class sets it.
        /// </summary>
        public bool TbIndexChanged;

        #region Constructores

        /// <summary>
        /// Define un nuevo control de ficha de clientes.
        /// </summary>
        public Clientes()
        {
            InitializeComponent();

            SistemaCache.Init(null);

            //Ocultamos la ficha técnica y los comentarios
            lstTecnico.Visibility = Visibility.Collapsed;
            lstComentario.Visibility = Visibility.Collapsed;

            //Indicamos que el usercontrol a sido cargado.
            _loadComplete = true;
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and the cache setup before the controller is
        /// stored.
        /// </summary>
        internal Clientes(ClienteController controller) : this()
        {
            _controller = controller;

            //Indicamos que el usercontrol a sido cargado.
            _loadComplete = true;
        }

        #endregion
        
        #region Eventos

        private void TbControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab 0 shows the first photo grid and hides the second; any other tab hides the first
            // and shows the second.
            if (tcControl.SelectedIndex == 0)
            {
                //Visibilitamos el fotocliente.
                grdControlFoto.Visibility = Visibility.Visible;
                grdControlFoto2.Visibility = Visibility.Collapsed;
                return;
            }
            if (grdControlFoto != null) grdControlFoto.Visibility = Visibility.Collapsed;
            if (grdControlFoto2 != null) grdControlFoto2.Visibility = Visibility.Visible;

            // On tab 3 both grids end up hidden, because the lines above already collapsed the
            // first one.
            if (tcControl.SelectedIndex == 3)
            {
                if (grdControlFoto2 != null) grdControlFoto2.Visibility = Visibility.Collapsed;
                if (!TbIndexChanged) return;

                TbIndexChanged = false;
            }
        }


        private void TbtViewChecked(object sender, RoutedEventArgs e)
        {
            if (_loadComplete == false) return;

            // A null sender casts to null and is skipped, while a sender of another type throws
            // InvalidCastException.
            var vistaHistorial = (ToggleButton)sender;
            if (vistaHistorial != null)
            {
                // Each case unchecks the other two buttons, so one panel is visible at a time; an
                // unknown name changes nothing.
                switch (vistaHistorial.Name)
                {
                    case "tbtFichaTecnica":
                        tbtObservaciones.IsChecked = false;
                        tbtComentarios.IsChecked = false;
                        tbtFichaTecnica.IsChecked = true;

                        lstTecnico.Visibility = Visibility.Visible;
                        txtObservacionesTecnica.Visibility = Visibility.Collapsed;
                        lstComentario.Visibility = Visibility.Collapsed;
                        break;
                    case "tbtObservaciones":
                        tbtFichaTecnica.IsChecked = false;
                        tbtComentarios.IsChecked = false;
                        tbtObservaciones.IsChecked = true;

                        lstTecnico.Visibility = Visibility.Collapsed;
                        txtObservacionesTecnica.Visibility = Visibility.Visible;
                        lstComentario.Visibility = Visibility.Collapsed;
                        break;
                    case "tbtComentarios":
                        tbtFichaTecnica.IsChecked = false;
                        tbtObservaciones.IsChecked = false;
                        tbtComentarios.IsChecked = true;

                        lstTecnico.Visibility = Visibility.Collapsed;
                        txtObservacionesTecnica.Visibility = Visibility.Collapsed;
                        lstComentario.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        #endregion
    }
}
