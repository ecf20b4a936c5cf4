/*
 * Navigates the main window between screen controllers: it decides which controller's content
 * fills the main grid, keeps one cached instance per controller type, and keeps the header
 * caption, icon and side-menu selection in step. Picking a side-menu entry goes through
 * MenuViewCurrentChanged into Show. An entry with no controller opens the cloud-services UI
 * instead, which hides the main window until its close callback shows it again and returns to
 * Parameters.Default.ControllerBack. The shared _skipSelecction flag stops selections made by code
 * from starting a second navigation. Init must run once the main window exists; it also hooks a
 * system-clock check that shuts the application down when sales data is dated in the future.
 */
using Microsoft.Win32;
using System.Reactive.Linq;
using Pridabex.Biz.Logging;
using Pridabex.Services.Client.Model;
using Pridabex.Windows.Controller;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Extensions;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using UserControl = System.Windows.Controls.UserControl;
using Pridabex.Services.Client;
using System.Reactive.Disposables;
using Pridabex.API.Common.Marketing.Services;

namespace Pridabex.Windows
{
    public static class PantallaController
    {
        #region Fields

        /// <summary>
        /// Menu entries shown in the side list; Show also uses it to map a controller type back to
        /// its menu entry.
        /// </summary>
        private static readonly MenuController _menuController;
        /// <summary>
        /// Default collection view over the menu entries; its CurrentChanged event is what turns a
        /// menu click into navigation.
        /// </summary>
        private static readonly CollectionView _menuView;
        /// <summary>
        /// Controller whose content is in the main grid right now; null until the first Show
        /// succeeds.
        /// </summary>
        private static BaseController _current;
        /// <summary>
        /// One instance per controller type, created on first use and reused for the life of the
        /// process, so screens keep their state between visits.
        /// </summary>
        private static readonly Dictionary<Type, BaseController> _cache;
        /// <summary>
        /// Set to true around code that changes the menu selection, so MenuViewCurrentChanged
        /// ignores the change instead of calling Show again.
        /// </summary>
        private static bool _skipSelecction = false;
        private static readonly CompositeDisposable DisposableSubscriptions = new CompositeDisposable();

        private const double KEY_DELAY = 200;

        #endregion

        #region Constructor

        static PantallaController()
        {
            _cache = new Dictionary<Type, BaseController>();
            _menuController = new MenuController();
            _menuView = (CollectionView)CollectionViewSource.GetDefaultView(_menuController);
            _menuView.CurrentChanged += MenuViewCurrentChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read again on each access from the application's main window.
        /// </summary>
        private static Main MainForm
        {
            get
            {
                return System.Windows.Application.Current.MainWindow as Main;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Skips null current items, which happen when the selection is cleared with SelectedIndex
        /// = -1.
        /// </summary>
        private static void MenuViewCurrentChanged(object sender, EventArgs e)
        {
            if (_skipSelecction) return;
            var menuItem = _menuView.CurrentItem as MenuItem;
            if (menuItem == null) return;

            // A menu entry without a controller stands for the cloud-services screen. The
            // controller the user came from stays in ControllerBack, so the popup can return to
            // it.
            if (menuItem.Controller == null)
            {
                PopUpCloudServices.Check(OnShowPridabexCloudServices);
                return;
            }

            // Stored before Show so that closing the cloud-services UI, or declining it, brings
            // the user back to this screen.
            Parameters.Default.ControllerBack = menuItem.Controller;
            Show(menuItem.Controller);
        }

        private static void OnShowPridabexCloudServices(bool show)
        {
            // The user declined, so the previous screen is shown again and the main window stays
            // visible.
            if (show == false)
            {
                Show(Parameters.Default.ControllerBack);
                return;
            }

            // Init PridabexServices
            MainForm.Hide();

            var pelucloud = ConnectedServicesDevice.Instance;
            // These handlers are removed again in OnClosePridabexCloudServices, so each opening
            // needs a matching close.
            pelucloud.OnAquiredLicense += Serv_OnAquiredLicense;
            pelucloud.OnAuthenticate += Serv_OnAuthenticate;

            // A legacy license object is passed only when a local license string is set; it
            // carries the current company details together with that string.
            LegacyLicense legacy = null;
            if (string.IsNullOrWhiteSpace(Parameters.Default.License) == false)
            {
                var empresa = Service.Sistema.GetEmpresa();
                legacy = new LegacyLicense(empresa.Nombre, empresa.Cif, empresa.Direccion, empresa.Ciudad, empresa.Poblacion, empresa.Cp, empresa.Telefono, Parameters.Default.License);
            }

            // The configuration hands the cloud UI its close callback, the optional legacy
            // license, the logger and a way to read the stored device id.
            var config = new InitConfiguration(OnClosePridabexCloudServices, legacy, NLogLogger.Log, OnQueryDeviceId);
            pelucloud.InitUI(config);
        }

        private static void Serv_OnAuthenticate(object sender, EventArgs e)
        {
            // Only a ConnectedServicesDevice sender is handled; any other sender leaves the device
            // id and the cached marketing data unchanged.
            var client = sender as ConnectedServicesDevice;

            if (client != null)
            {
                // Set Pridabex Device ID
                var deviceId = client.DeviceId;
                Parameters.Default.DeviceID = deviceId;

                // Marketing client selectors and campaign templates from the cloud, kept in the local cache
                _ = Service.Campaign.SaveSelectorsAsync(client.Resolve<ISelector>());
                _ = Service.Campaign.SaveTemplatesAsync(client.Resolve<ITemplate>());
            }

        }

        /// <summary>
        /// When a license is acquired for a registered workplace, the local company record is
        /// overwritten with the workplace's name, address, phone, postal code and business id, and
        /// then registered with the workplace license code. Nothing happens when no workplace is
        /// registered.
        /// </summary>
        private static void Serv_OnAquiredLicense(object sender, EventArgs e)
        {
            var workPlace = ConnectedServicesDevice.Instance.RegisteredWorkPlace;
            if (workPlace != null)
            {
                // Rewrite Empresa
                EmpresaRow empresa = Service.Sistema.GetEmpresa();
                empresa.Nombre = workPlace.Name;
                empresa.Direccion = workPlace.Street;
                empresa.Ciudad = workPlace.City;
                empresa.Poblacion = workPlace.StateOrProvince;
                empresa.Telefono = workPlace.Phone;
                empresa.Cp = workPlace.PostalCode;
                empresa.Cif = workPlace.BusinessID;

                Service.Licensing.Register(empresa, workPlace.LicenseCode);
            }

        }

        /// <summary>
        /// Close callback from the cloud UI. It removes the handlers added on opening, so a later
        /// opening does not subscribe them twice, then shows the main window again and returns to
        /// the stored screen.
        /// </summary>
        private static void OnClosePridabexCloudServices()
        {
            var client = ConnectedServicesDevice.Instance;
            client.OnAquiredLicense -= Serv_OnAquiredLicense;
            client.OnAuthenticate -= Serv_OnAuthenticate;

            MainForm.Show();
            Show(Parameters.Default.ControllerBack);
        }

        /// <summary>
        /// Lets the cloud services read the device id that Serv_OnAuthenticate stored earlier.
        /// </summary>
        private static Guid OnQueryDeviceId()
        {
            return Parameters.Default.DeviceID;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Binding the menu and clearing its selection while _skipSelecction is true keeps the
        /// binding from starting a navigation; the start screen is then shown on purpose.
        /// </summary>
        public static void Init()
        {
            // inicializador
            _skipSelecction = true;
            MainForm.lstMenu.ItemsSource = _menuView;
            MainForm.lstMenu.SelectedIndex = -1;
            _skipSelecction = false;
            Show(typeof(InicioController));

            // Vistas pantallas
            MainForm.PreviewTextInput += MainFormPreviewTextInput;
            MainForm.PreviewKeyDown += MainFormPreviewKeyDown;

            // Any change to the system clock triggers the future-date check below.
            SystemEvents.TimeChanged += SystemEventsTimeChanged;
        }

        private static void SystemEventsTimeChanged(object sender, EventArgs e)
        {
            ComprobacionFechaErronea();
        }

        /// <summary>
        /// Asks the sales service for tickets and cash-register history dated in the future. If
        /// either exists, a warning is shown with the current time put into the message's format
        /// placeholder, and the application shuts down.
        /// </summary>
        public static void ComprobacionFechaErronea()
        {
            DateTime? primerDiaErroneo;
            DateTime? ultimoDiaErroneo;
            int cajasFechaFutura;

            primerDiaErroneo = null;
            ultimoDiaErroneo = null;
            cajasFechaFutura = 0;

            Service.Venta.GetFechasTicketFuturo(out primerDiaErroneo, out ultimoDiaErroneo, out cajasFechaFutura);
            List<CajaHistoricoRow> cajasHistorico = Service.Venta.GetCajaHistoricoFuturo();

            string mensaje = TextResources.MsnComprobacionFechaErronea;

            if ((cajasHistorico.Count > 0) || (cajasFechaFutura > 0))
            {
                MessageBoxPridaBex.Show(string.Format(mensaje, DateTime.Now.ToString("dd/MM/yyyy HH:mm")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                System.Windows.Application.Current.Shutdown();
            }
        }

        public static bool Show(string typeName)
        {
            return Show(typeName, null);
        }

        /// <summary>
        /// The name is resolved with Type.GetType, so it must be a name that call can find, such as
        /// an assembly-qualified name.
        /// </summary>
        public static bool Show(string typeName, Dictionary<string, object> datos)
        {
            var type = Type.GetType(typeName);
            return Show(type, datos);
        }

        public static bool Show(Type type)
        {
            return Show(type, null);
        }

        /// <summary>
        /// Navigation happens only when the current controller agrees to close. If it refuses,
        /// nothing changes and false is returned.
        /// </summary>
        public static bool Show(Type type, Dictionary<string, object> data)
        {
            if (AllowChange())
            {
                // An edit screen is put back into view mode before it leaves, so it is in that
                // state when it is reused from the cache.
                if (_current is EditBaseController)
                    ((EditBaseController)_current).State = EditBaseControllerState.View;

                if (_current != null)
                {
                    MainForm.grdMain.Children.Clear();
                }

                // A cached controller is reactivated with the new data; a new one is initialised
                // with it.
                _current = InternalGet(type, data);
                // Esto es necesario cuando en temporales el mismo control se usa en varios sitios
                MainForm.grdMain.Children.Add(_current.Content);

                // The start screen shows the background and a home icon, makes the close button
                // visible and clears the menu selection. It also resets ControllerBack, so going
                // back from here stays on the start screen.
                if (type == typeof(InicioController))
                {
                    // Si el initcontroller salimos, asignar el logo y el caption
                    MainForm.mainBackground.Visibility = Visibility.Visible;
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = new Uri("..\\IMGS\\Iconos\\Home.png", UriKind.Relative);
                    img.EndInit();

                    MainForm.Cabecera.Caption = TextResources.Inicio.ToUpper();
                    MainForm.Cabecera.BotonCerrarVisible = true;
                    MainForm.Cabecera.imgCaption.Source = img;
                    img = null;
                    // Deslelecionar el control
                    MainForm.lstMenu.SelectedIndex = -1;

                    //Inicializar el control a inico para la tecla esc;
                    Parameters.Default.ControllerBack = type;
                }

                else
                {
                    // The report screen keeps the background visible; every other screen hides it.
                    if (type == typeof(InformeController))
                    {
                        MainForm.mainBackground.Visibility = Visibility.Visible;
                    }

                    else
                    {
                        MainForm.mainBackground.Visibility = Visibility.Hidden;
                    }
                    // Poner el caption y con el logo el controller con el logo

                    var menu = _menuController.GetByController(type);
                    // Screens with no menu entry keep the previous caption and icon.
                    if (menu != null)
                    {
                       MainForm.Cabecera.Caption = menu.Caption.ToUpper();
                        MainForm.Cabecera.imgCaption.Source = menu.Source;
                        MainForm.Cabecera.BotonCerrarVisible = false;
                        // seleccionar desde menú
                        _skipSelecction = true;
                        MainForm.lstMenu.SelectedItem = menu;
                        _skipSelecction = false;
                    }
                }
                // Focus moves to the new content so keyboard input reaches it at once.
                _current.Content.Focus();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when nothing is shown yet. Otherwise Close is called only when AllowClose
        /// is true, and both must hold for the change to go ahead.
        /// </summary>
        public static bool AllowChange()
        {
            var ok = true;
            if (_current != null)
            {
                ok = _current.AllowClose && _current.Close();
            }
            return ok;
        }

        /// <summary>
        /// For example, the first Show(typeof(InformeController), d) creates the controller, calls
        /// Init(d) and caches it; a later Show of that type calls Activate on the same instance
        /// with the new data.
        /// </summary>
        private static BaseController InternalGet(Type type, Dictionary<string, object> data)
        {
            BaseController instance;
            if (_cache.ContainsKey(type))
            {
                instance = _cache[type];
                instance.Activate(data);
            }
            else
            {
                instance = Activator.CreateInstance(type) as BaseController;
                if (instance != null)
                {
                    instance.Init(data);
                    _cache.Add(type, instance);
                }
            }
            return instance;
        }

        private static void InitPreviewKeyTracking()
        {
            var keyModel = Observable.FromEventPattern<KeyEventArgs>(MainForm, "PreviewKeyUp");

            var keyModelU = keyModel.Select(e => e.EventArgs.Key);

            var x = keyModel.Select(e => e.EventArgs.Key).TimeInterval().Where(t => t.Interval > TimeSpan.FromMilliseconds(KEY_DELAY));



            var closeWindow = x.Buffer(TimeSpan.FromMilliseconds(KEY_DELAY));
            var windows = keyModelU.Window(x, s => closeWindow);

            DisposableSubscriptions.Add(windows.Subscribe(wnd =>
            {
                if (_current != null)
                {
                    if (_current.NeedPreviewInput)
                    {
                        // Preparar el Return envía primero un evento y luego un dispatche invoke con async
                        List<Key> keysWnd = new List<Key>();

                        wnd.ObserveOnDispatcher().Subscribe(value =>
                            {
                                keysWnd.Add(value);
                            }
                            ,
                            ex => { },
                            () =>
                            {
                                if (keysWnd.Count > 1 && keysWnd.LastOrDefault() == Key.Return)
                                {
                                    if (keysWnd.All(k => (((k >= Key.D0) && (k <= Key.D9)) || ((k >= Key.A) && (k <= Key.Z)) || (k == Key.Return))))
                                    {
                                        keysWnd.RemoveAt(keysWnd.Count - 1);
                                        _current.OnDirectTextInput(keysWnd.Translate());
                                    }
                                }
                                else
                                {
                                    _current.OnDirectTextInput(keysWnd);
                                }
                            });


                    }

                }
            }));

        }

        /// <summary>
        /// Key-down events go to the current controller only when it asks for preview input;
        /// otherwise they follow normal WPF routing.
        /// </summary>
        private static void MainFormPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_current == null) return;

            if (_current.NeedPreviewInput)
                _current.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Text input is forwarded on the same condition as key-down.
        /// </summary>
        private static void MainFormPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_current == null) return;

            if (_current.NeedPreviewInput)
                _current.OnPreviewTextInput(e);
        }
        #endregion
    }
}
