/*
 * Slides an overlay panel in and out by animating its Margin between an offscreen position to the
 * upper left and its resting place, and fades a logo element through a second storyboard.
 * MostrarPanel slides the panel in and starts Temp. OcultarPanel slides it out, sets _cerrar and
 * shortens Temp's interval so the next tick runs the closing branch of TempTick. That branch
 * restores the logo to full opacity, clears _cerrar, resets the interval to one minute and stops
 * the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para PanelOcultaCitas.xaml
    /// </summary>
    public partial class PanelOcultaCitas : UserControl
    {
        private DoubleAnimation _animInfo;

        private DoubleAnimation _animLogo;

        private readonly Storyboard _storyImagenes = new Storyboard();

        private readonly Storyboard _storyLogo = new Storyboard();

        private readonly Storyboard _storyPanel = new Storyboard();

        /// <summary>
        /// Ticks once a minute while the panel is idle; OcultarPanel drops the interval to 0.2
        /// seconds.
        /// </summary>
        public DispatcherTimer Temp = new DispatcherTimer();

        /// <summary>
        /// Set by OcultarPanel so that the next tick does the closing cleanup instead of the idle
        /// branch.
        /// </summary>
        private bool _cerrar;

        private ThicknessAnimation _tickAnim;

        public PanelOcultaCitas()
        {
            InitializeComponent();

            Temp.Tick += TempTick;
            Temp.Interval = new TimeSpan(0, 1, 0);

            // Must follow InitializeComponent, because the logo animation targets the logo element
            // created from XAML.
            InitializeAnimations();
        }

        public void MostrarPanel()
        {
            _storyPanel.Begin(this);
            _storyPanel.Stop();

            Temp.Start();
        }

        public void InitializeAnimations()
        {
            _animInfo = new DoubleAnimation(0, 1, new Duration(new TimeSpan(0, 0, 1)),
                FillBehavior.HoldEnd);

            _animLogo = new DoubleAnimation(1, 0, new Duration(new TimeSpan(0, 0, 1)),
                FillBehavior.HoldEnd);

            _tickAnim = new ThicknessAnimation();

            Storyboard.SetTargetProperty(_animInfo, new PropertyPath(OpacityProperty));

            Storyboard.SetTarget(_animLogo, logo);
            Storyboard.SetTargetProperty(_animLogo, new PropertyPath(OpacityProperty));

            _tickAnim.Duration = TimeSpan.FromSeconds(0.15);
            // Negative left and top margins place the control off screen. The right margin of -8
            // is the same at both ends, so only the position shifts.
            _tickAnim.From = new Thickness(-1293, -1034, -8, 0);
            _tickAnim.To = new Thickness(0, 0, -8, 0);
            _tickAnim.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_tickAnim, this);
            Storyboard.SetTargetProperty(_tickAnim, new PropertyPath(MarginProperty));

            // Clearing first lets this method run again, as OcultarPanel does, without piling up
            // duplicate children in the storyboards.
            _storyPanel.Children.Clear();
            _storyImagenes.Children.Clear();
            _storyLogo.Children.Clear();
            _storyPanel.Children.Add(_tickAnim);
            _storyImagenes.Children.Add(_animInfo);
            _storyLogo.Children.Add(_animLogo);
        }

        private void TempTick(object sender, EventArgs e)
        {
            if (!_cerrar)
            {
                AccionPaneles("Ocultar");
                // After the first idle minute the timer ticks every second and repeats this branch
                // until OcultarPanel sets _cerrar.
                Temp.Interval = new TimeSpan(0, 0, 1);
            }
            else
            {
                AccionPaneles("Ocultar");
                AccionLogo("Mostrar");
                // Stopping the storyboard releases its hold on the logo's Opacity, so the local
                // value of 1 set next is what shows.
                _storyLogo.Stop();
                logo.Opacity = 1;
                _cerrar = false;
                Temp.Interval = new TimeSpan(0, 1, 0);
                Temp.Stop();
            }
        }

        public void AccionPaneles(string opc)
        {
            // Matching is exact and case-sensitive. Any other string leaves the animation
            // unchanged, and a null opc throws.
            if (opc.Equals("Mostrar"))
            {
                _animInfo.From = 0;
                _animInfo.To = 1;
            }
            else
            {
                if (opc.Equals("Ocultar"))
                {
                    _animInfo.From = 1;
                    _animInfo.To = 0;
                }
            }
        }

        public void AccionLogo(string opc)
        {
            if (opc.Equals("Mostrar"))
            {
                _animLogo.From = 0;
                _animLogo.To = 1;

                _storyLogo.Begin(logo);
            }
            else
            {
                if (opc.Equals("Ocultar"))
                {
                    _animLogo.From = 1;
                    _animLogo.To = 0;

                    _storyLogo.Begin(logo);
                }
            }
        }

        public void OcultarPanel()
        {
            // Reverses the entry animation, moving from the resting margin back to the offscreen
            // one in 0.1 seconds instead of 0.15.
            _tickAnim.Duration = TimeSpan.FromSeconds(0.1);
            _tickAnim.From = new Thickness(0, 0, -8, 0);
            _tickAnim.To = new Thickness(-1293, -1034, -8, 0);
            _tickAnim.FillBehavior = FillBehavior.HoldEnd;

            _cerrar = true;

            _storyPanel.Begin(this);
            _storyPanel.Stop();

            Temp.Interval = TimeSpan.FromSeconds(0.2);
            // Runs after Begin, so the rebuilt _tickAnim points in the entry direction again for
            // the next MostrarPanel.
            InitializeAnimations();
        }

        /// <summary>
        /// Any mouse press on the grid hides the panel, just as any key release does below.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OcultarPanel();
        }

        private void Grid_KeyUp(object sender, KeyEventArgs e)
        {
            OcultarPanel();
        }
    }
}
