/*
 * Drives the help screen. On every initialisation and activation, it downloads a help document for
 * the screen the user came from, in the current UI culture, and shows it as a FlowDocument. The
 * download runs on a background task, and every control update is sent back through TryDispatch. A
 * loading indicator, a network-required panel and the document viewer are switched so that only
 * the right one is visible. Commands switch between the help and support panels, go back to the
 * previous screen, open a support e-mail dialog, and open external pages. `_isLoading` blocks a
 * new load while one is running, and `_support` tracks whether the support panel is shown.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Input;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;


namespace Pridabex.Windows.Controller
{
    internal class HelpController : BaseController
    {
        private HelpView _content;
        /// <summary>
        /// True while the support panel is shown; it disables the Soporte command. VerAyuda and
        /// each LoadHelpDocument call reset it.
        /// </summary>
        private bool _support = false;
        /// <summary>
        /// Set by the background task for the duration of a download; while it is set,
        /// LoadHelpDocument returns at once.
        /// </summary>
        private bool _isLoading = false;

        public override Control Content
        {
            get
            {
                // The view is created once, and its command bindings are registered only on that
                // first creation.
                if (_content == null)
                {
                    _content = new HelpView(this);
                    InitCommandBinding();
                }
                return _content;
            }
        }

        public HelpView HelpView
        {
            get { return Content as HelpView; }
        }

        protected override void OnInit(System.Collections.Generic.Dictionary<string, object> data)
            {
            base.OnInit(data);
            LoadHelpDocument();
            }
        
        protected override void OnActivate(System.Collections.Generic.Dictionary<string, object> data)
        {
            base.OnActivate(data);
            LoadHelpDocument();           
        }

        /// <summary>
        /// Picks the topic, shows the loading indicator, and builds the address from the UI culture
        /// name and the topic; for example, culture "es-ES" coming from ClienteController gives a
        /// path ending in "es-ES/cliente". The text is then downloaded as UTF-8 on a background
        /// task.
        /// </summary>
        public void LoadHelpDocument()
        {
            if (_isLoading)
                return;
            
            string helpTopic = ResolveCurrentTopic();
            
            HelpView.loadingControl.Visibility = Visibility.Visible;
            HelpView.requiereNetwork.Visibility = Visibility.Hidden;
            HelpView.scrollViewer.Visibility = Visibility.Hidden;
            string url = string.Format("https://www.vendor-site.example/help/legacy/{0}/{1}", 
                System.Threading.Thread.CurrentThread.CurrentUICulture.Name, helpTopic);
            
            // perform the longrunning task in a different thread, to avoid the UI to block
            Task.Factory.StartNew(() =>
                {
                    _isLoading = true;
                    var docContent = string.Empty;
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            client.Encoding = Encoding.UTF8;
                            docContent = client.DownloadString(url);
                        }
                        // The download runs off the UI thread, so control changes are sent back
                        // through the view's dispatcher.
                        HelpView.TryDispatch(() =>
                        {
                            HelpView.loadingControl.Visibility = Visibility.Hidden;
                            HelpView.scrollViewer.Visibility = Visibility.Visible;
                            try
                            {
                                // `as` yields null when the parsed root is not a FlowDocument, and
                                // the viewer then shows nothing; malformed XAML also leaves the
                                // viewer empty.
                                FlowDocument fd = XamlReader.Parse(docContent) as FlowDocument;
                                HelpView.docViewer.Document = fd;
                                // Moves the viewer to the first page of the newly loaded document.
                                NavigationCommands.FirstPage.Execute(null, _content.docViewer);
                            }
                            catch (XamlParseException)
                            {
                                HelpView.docViewer.Document = null;
                            }
                        });
                    }
                    catch (WebException)
                    {
                        // Any WebException replaces the loading indicator with the
                        // network-required panel.
                        HelpView.TryDispatch(() =>
                        {
                            HelpView.loadingControl.Visibility = Visibility.Hidden;
                            HelpView.requiereNetwork.Visibility = Visibility.Visible;
                        });
                    }
                    finally
                    {
                        // Cleared whether the download succeeds or fails, so a later activation
                        // can load again.
                        _isLoading = false;
                    }
                }
            );
            // Runs as soon as the task is started, not after the download finishes.
            _support = false;
        }
     
       

        /// <summary>
        /// Maps the screen the help was opened from (`ControllerBack`) to a topic name; for
        /// example, FacturaController gives "factura". Unmatched types fall back to
        /// "primerospasos".
        /// </summary>
        private string ResolveCurrentTopic()
        {
            if (Parameters.Default.ControllerBack == typeof(InicioController))
                return "primerospasos";

            if (Parameters.Default.ControllerBack == typeof(ClienteController))
                return "cliente";

            if (Parameters.Default.ControllerBack == typeof(VentaController))
                return "ventas";

            if (Parameters.Default.ControllerBack == typeof(ConsumoProductoController))
                return "consumo";

            if (Parameters.Default.ControllerBack == typeof(DiarioController))
                return "agenda";

            if (Parameters.Default.ControllerBack == typeof(CajaController))
                return "caja";

            if (Parameters.Default.ControllerBack == typeof(FacturaController))
                return "factura";

            if (Parameters.Default.ControllerBack == typeof(EmpleadoController))
                return "empleado";

            if (Parameters.Default.ControllerBack == typeof(ProductoController))
                return "producto";

            if (Parameters.Default.ControllerBack == typeof(ServicioController))
                return "servicio";

            if (Parameters.Default.ControllerBack == typeof(ProveedorController))
                return "proveedor";

            if (Parameters.Default.ControllerBack == typeof(PedidoProveedorController))
                return "pedido";

            if (Parameters.Default.ControllerBack == typeof(EntradaPedidoController))
                return "compra";

            if (Parameters.Default.ControllerBack == typeof(PrevisionController))
                return "prevision";

            if (Parameters.Default.ControllerBack == typeof(InformeController))
                return "informes";

            if (Parameters.Default.ControllerBack == typeof(ConfiguracionController))
                return "configuracion";

            if (Parameters.Default.ControllerBack == typeof(BonoController))
                return "bono";

            if (Parameters.Default.ControllerBack == typeof(AlmacenController))
                return "almacen";

            if (Parameters.Default.ControllerBack == typeof(CampaignController))
                return "marketing";

            return "primerospasos"; // default
        }

        #region Command Handlers and Bindings
        /// <summary>
        /// Registers six help commands on the view; PaginaWeb and DownloadSupport have no
        /// CanExecute handler.
        /// </summary>
        private void InitCommandBinding() 
        {
            CommandBinding cbGoBack = new CommandBinding(HelpCommands.GoBack, GoBackCommandHandler, GoBackCanExecuteHandler);
            Content.CommandBindings.Add(cbGoBack);

            CommandBinding cbVerAyuda = new CommandBinding(HelpCommands.VerAyuda, VerAyudaCommandHandler, VerAyudaCanExecuteHandler);
            Content.CommandBindings.Add(cbVerAyuda);

            CommandBinding cbContactar = new CommandBinding(HelpCommands.Contactar, ContactarCommandHandler, ContactarCanExecuteHandler);
            Content.CommandBindings.Add(cbContactar);

            CommandBinding cbSoporte = new CommandBinding(HelpCommands.Soporte, SoporteCommandHandler, SoporteCanExecuteHandler);
            Content.CommandBindings.Add(cbSoporte);

            CommandBinding cbPaginaWeb = new CommandBinding(HelpCommands.PaginaWeb, PaginaWebHandler);
            Content.CommandBindings.Add(cbPaginaWeb);

            CommandBinding cbDownloadSupport = new CommandBinding(HelpCommands.DownloadSupport, DownloadSupportHandler);
            Content.CommandBindings.Add(cbDownloadSupport);
        }

        private void DownloadSupportHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the remote-support download address with the system's default handler.
            Process.Start("https://get.teamviewer.com/vendor-support");
        }

        private static void GoBackCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns to the screen recorded in `ControllerBack`; its CanExecute is always true.
            PantallaController.Show(Parameters.Default.ControllerBack);
        }

        private static void GoBackCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shows the help document and hides the support panel.
        /// </summary>
        private void VerAyudaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _support = false;
            HelpView.lblAyuda.Text = "Ayuda";
            HelpView.scrollViewer.Visibility = Visibility.Visible;
            HelpView.soporte.Visibility = Visibility.Hidden;
            HelpView.docViewer.Visibility = Visibility.Visible;
        }

        private void VerAyudaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the scroll viewer is hidden, that is, while the support panel,
            // loading indicator or network-required panel is showing.
            e.CanExecute = HelpView.scrollViewer.Visibility == Visibility.Hidden;
        }

        private static void ContactarCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The e-mail dialog opens only when the user's mail setting is not empty; otherwise
            // the command does nothing.
            if (Parameters.Default.UserMail != string.Empty)
            {
                new SendEmailView(ixsaNex.Pridabex.Biz.Consts.SUPPORT_MAIL).CustomShowDialog();
            }
        }

        private static void ContactarCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Contacting requires a valid licence.
            e.CanExecute = Service.Licensing.IsValid();
        }

        private void SoporteCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs a valid licence, and is disabled while the support panel is already shown.
            e.CanExecute = Service.Licensing.IsValid() && !_support;
        }

        private void SoporteCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Hides the help document and shows the support panel instead.
            _support = true;
            HelpView.lblAyuda.Text = "Soporte";
            HelpView.scrollViewer.Visibility = Visibility.Hidden;
            HelpView.soporte.Visibility = Visibility.Visible;
            HelpView.docViewer.Visibility = Visibility.Hidden;
        }

        private static void PaginaWebHandler(object sender, ExecutedRoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor-site.example");
        }


        #endregion
    }
}
