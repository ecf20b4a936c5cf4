/*
 * Runs the main window shell. It keeps the layout scaled to the window size, alternates the header
 * logo on a timer, and adapts the login, password and check-in/out buttons to the logged-in
 * employee and the RegistrarEntradaYSalida setting. The constructor subscribes to
 * Security.SwitchEmpleado and Parameters.Default.PropertyChanged, both of which can lead to
 * UpdateSecondaryButtons, and OnClosed unhooks them along with the logo timer. Button handlers
 * hand navigation to PantallaController and log in or out through Security. The Help command is
 * enabled only while Parameters.Default.ControllerBack is set.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Pridabex.Services.Client;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Data;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    public partial class Main
    {
        /// <summary>
        /// Created before InitializeComponent and reused; BtnPeineClick adds it to LayoutRoot the
        /// first time it is needed.
        /// </summary>
        private readonly PanelOcultaCitas _pnlOcultar;
        /// <summary>
        /// Null unless an external logo exists; its Elapsed handler runs off the UI thread.
        /// </summary>
        private System.Timers.Timer _timer;
        private Size _originalSize;
        /// <summary>
        /// Which logo the next tick sets; see TimerElapsed.
        /// </summary>
        private bool _isPridabex = true;

        public Main()
        {
            _pnlOcultar = new PanelOcultaCitas();
            InitializeComponent();
            Security.SwitchEmpleado += SecuritySwitchEmpleado;
            InitCommandBinding();
            logoPridaBex.Source = LogoManager.Current.LogoPridabex;
            LogoManager.Current.InitExternalLogo();

            // The timer exists only if LogoExterno is set after InitExternalLogo; otherwise the
            // Pridabex logo stays fixed.
            if (LogoManager.Current.LogoExterno != null)
            {
                // Fires every 10000 ms and keeps repeating, since AutoReset defaults to true.
                _timer = new System.Timers.Timer(10000)
                {
                    Enabled = true
                };
                _timer.Elapsed += TimerElapsed;
                _timer.Start();
            }

            Parameters.Default.PropertyChanged += Parameters_PropertyChanged;
            // Sets the initial button state, because the events above fire only on later changes.
            UpdateSecondaryButtons();
            _originalSize = new Size(Width, Height);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops the logo ticks for the closed window; the unsubscriptions below likewise stop
            // the Security and Parameters.Default events from calling into it.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            Security.SwitchEmpleado -= SecuritySwitchEmpleado;
            Parameters.Default.PropertyChanged -= Parameters_PropertyChanged;
            base.OnClosed(e);
        }

        private void Parameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only RegistrarEntradaYSalida affects the buttons; other property changes are
            // ignored.
            if (e.PropertyName == "RegistrarEntradaYSalida")
            {
                UpdateSecondaryButtons();
            }
        }

        /// <summary>
        /// Runs when the logged-in employee changes. With an employee, the photo binds to
        /// Security.Current and the admin icon is blanked. With none, the key icon returns and the
        /// change-password button is hidden here, because UpdateSecondaryButtons never collapses
        /// it.
        /// </summary>
        private void SecuritySwitchEmpleado(object sender, EventArgs e)
        {
            if (Security.Current != null)
            {
                imgFotoEmpleado.DataContext = Security.Current;
                imgAdmin.Source = GetImage("IMGS\\Iconos\\Empty.png");
                UpdateSecondaryButtons();
            }
            else
            {
                imgAdmin.Source = GetImage("IMGS\\Iconos\\Key.png");
                imgFotoEmpleado.DataContext = null;
                btnChangePassword.Visibility = Visibility.Collapsed;
            }
        }

        private void LayoutRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The layout is designed for 1280×1024 and stretches each axis separately; a 1920×1080
            // window gives scales of 1.5 and about 1.05.
            ScaleTransform stMain = new ScaleTransform(this.ActualWidth / 1280, this.ActualHeight / 1024);
            LayoutRoot.LayoutTransform = stMain;

            // Modal windows get one uniform factor, the smaller ratio against 1280×800: for
            // 1920×1080 that is min(1.5, 1.35) = 1.35. These static fields are shared by every use
            // of the converter.
            ModalWindowScaleTransformConverter.MIN_SCALE_TRANSFORM_SCREEN = Math.Min((this.ActualWidth / 1280), (this.ActualHeight / 800));
            ModalWindowScaleTransformConverter.ACTUAL_SCREEN_WIDTH = this.ActualWidth;
            ModalWindowScaleTransformConverter.ACTUAL_SCREEN_HEIGHT = this.ActualHeight;
        }

        /// <summary>
        /// The flag says which logo this tick sets. It starts true, so the first tick at 10 s sets
        /// the Pridabex logo that is already shown, and the external logo first appears at 20 s.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_isPridabex == false)
            {
                // Elapsed is raised on a thread-pool thread, so the Image update is posted to the
                // UI dispatcher instead of being set directly.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(o =>
                {
                    logoPridaBex.Source = LogoManager.Current.LogoExterno;
                    return null;
                }), null);

                _isPridabex = true;
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(o =>
                {
                    logoPridaBex.Source = LogoManager.Current.LogoPridabex;
                    return null;
                }), null);

                _isPridabex = false;
            }
        }

        private void WindowInitialized(object sender, EventArgs e)
        {
            PantallaController.Init();
            PantallaController.ComprobacionFechaErronea();
        }

        private void BtnAdminClick(object sender, RoutedEventArgs e)
        {
            // Without check-in/out mode and with someone logged in, it switches to the start
            // screen and then logs out; otherwise it opens the login dialog.
            if (!Parameters.Default.RegistrarEntradaYSalida && Security.Current != null)
            {
                PantallaController.Show(typeof(InicioController));
                Security.Logout();
            }
            else
            {
                new Login(false).CustomShowDialog();
            }
        }

        private void BtnCheckInOutClick(object sender, RoutedEventArgs e)
        {
            // Repeats the visibility rule, since the button is collapsed when
            // RegistrarEntradaYSalida is off.
            if (Parameters.Default.RegistrarEntradaYSalida)
            {
                new CheckInOut().CustomShowDialog();
            }
        }

        private void BtnInicioClick(object sender, RoutedEventArgs e)
        {
            PantallaController.Show(typeof(InicioController));
        }

        private void BtnSalirClick(object sender, RoutedEventArgs e)
        {
            Security.Logout();
        }

        private void BtnSalirSesion(object sender, RoutedEventArgs e)
        {
            // The same button means log out in check-in/out mode and change password otherwise,
            // matching the icon UpdateSecondaryButtons assigns.
            if (Parameters.Default.RegistrarEntradaYSalida)
            {
                PantallaController.Show(typeof(InicioController));
                Security.Logout();
            }
            else
            {
                Security.ShowChangePassword();
            }
        }

        void BtnPeineClick(object sender, RoutedEventArgs e)
        {
            // The panel is attached to LayoutRoot once; later clicks only call MostrarPanel again.
            if (!LayoutRoot.Children.Contains(_pnlOcultar))
            {
                _pnlOcultar.VerticalAlignment = VerticalAlignment.Stretch;
                _pnlOcultar.HorizontalAlignment = HorizontalAlignment.Left;
                _pnlOcultar.Margin = new Thickness(-1300, -1040, 0, 1020);
                _pnlOcultar.SetValue(Grid.ColumnSpanProperty, 2);
                LayoutRoot.Children.Add(_pnlOcultar);
            }

            _pnlOcultar.MostrarPanel();
        }

        /// <summary>
        /// BitmapImage properties must be set between BeginInit and EndInit. The path is taken as
        /// relative, as callers pass it with backslashes.
        /// </summary>
        public static BitmapImage GetImage(string uri)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(uri, UriKind.Relative);
            bitmap.EndInit();
            return bitmap;
        }

        private void InitCommandBinding()
        {
            // Bound at window level so ApplicationCommands.Help, which has F1 as its default
            // gesture, reaches these handlers from any focused element.
            CommandBinding helpCommandBinding = new CommandBinding(ApplicationCommands.Help, HelpCommandHandler, HelpCanExecuteHandler);
            CommandBindings.Add(helpCommandBinding);
        }

        private static void HelpCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same condition as HelpCanExecuteHandler, so navigation happens only while
            // Parameters.Default.ControllerBack is set.
            if (Parameters.Default.ControllerBack != null)
            {
                PantallaController.Show(typeof(HelpController));
            }
        }

        void HelpCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF queries CanExecute repeatedly, so this also keeps the TextColor resource in step
            // with Parameters.Default.Color. A string BrushConverter cannot parse makes it throw.
            if (!string.IsNullOrEmpty(Parameters.Default.Color))
            {
                var converter = new BrushConverter();
                Resources["TextColor"] = converter.ConvertFromString(Parameters.Default.Color);
            }

            e.CanExecute = (Parameters.Default.ControllerBack != null);
        }

        /// <summary>
        /// In check-in/out mode the change-password button gets the log-out icon on the right and
        /// check-in/out is shown. Otherwise it gets the key icon on the left and check-in/out is
        /// collapsed. With no employee logged in, the change-password button is left as it is.
        /// </summary>
        private void UpdateSecondaryButtons()
        {
            if (Parameters.Default.RegistrarEntradaYSalida)
            {
                if (Security.Current != null)
                {
                    imgChangePassword.Source = GetImage("IMGS\\Iconos\\Cerrarsession.png");
                    btnChangePassword.HorizontalAlignment = HorizontalAlignment.Right;
                    btnChangePassword.Visibility = Visibility.Visible;
                }
                btnCheckInOut.Visibility = Visibility.Visible;
            }
            else
            {
                if (Security.Current != null)
                {
                    imgChangePassword.Source = GetImage("IMGS\\Iconos\\Key.png");
                    btnChangePassword.HorizontalAlignment = HorizontalAlignment.Left;
                    btnChangePassword.Visibility = Visibility.Visible;
                }
                btnCheckInOut.Visibility = Visibility.Collapsed;
            }
        }

        private void FormMain_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF from moving the window when a touch manipulation
            // reaches its boundary.
            e.Handled = true;
        }
    }
}
