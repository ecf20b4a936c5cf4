/*
 * Shows the start screen and rotates its banners according to authentication and license state.
 * The constructor runs CheckBanner, which hides the banners that don't apply and records which
 * rotation to use. Only in the two no-license states does it start a one-second DispatcherTimer.
 * Timer_Tick counts _totalTime down from 10 seconds; at zero it drops the timer, calls
 * ResolveVisibility to advance one banner, and CheckTimer builds a fresh timer, so the cycle
 * repeats until Dispose unhooks it. The other handlers open a client from lstCumpleaños3c, open a
 * dialog, or swap the lstCitas lists between today and the next day.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Services.Client;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Source;
using Pridabex.Windows.View;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
    public partial class Inicio : UserControl, IDisposable
    {
        /// <summary>
        /// Selects the cycle ResolveVisibility runs. Values start at 1, so the default 0 left when
        /// CheckBanner returns early matches no case; that is harmless because no timer is running
        /// then.
        /// </summary>
        private enum BannerStates
        {
            /// <summary>
            /// Cycles the three no-license banners: first, second, third, then back to first.
            /// </summary>
            OnlyLicenseBanners = 1,
            /// <summary>
            /// Cycles PFuture followed by the three no-license banners, then back to PFuture.
            /// </summary>
            AuthAndLicenseBanners
        }

        /// <summary>
        /// Rebuilt on every rotation, because Timer_Tick nulls it and CheckTimer creates a new one;
        /// null means no rotation is running.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Seconds left before the next banner change; reset to 10 after each change and in
        /// Dispose.
        /// </summary>
        private TimeSpan _totalTime;
        private readonly OperatingSystem _os;
        private readonly Version _vs;
        private BannerStates _bannerStates;
        
        public Inicio()
        {
            InitializeComponent();
            _totalTime = new TimeSpan(0, 0, 10);
            _os = Environment.OSVersion;
            _vs = _os.Version;
            CheckBanner();

            InicioViewModel viewModel = new InicioViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// The four branches cover every combination of authenticated and non-empty license, so
        /// exactly one applies.
        /// </summary>
        private void CheckBanner()
        {
            ConnectedServicesDevice instance = ConnectedServicesDevice.Instance;
            if (instance.IsAuthenticate && !string.IsNullOrEmpty(Parameters.Default.License))
            {
                // Authenticated with a license: the whole banner area is hidden and no rotation
                // starts.
                BannerContainer.Visibility = Visibility.Collapsed;
                return;
            }
            else if (!instance.IsAuthenticate && !string.IsNullOrEmpty(Parameters.Default.License))
            {
                // License but not authenticated: the rotating banners and RadTileViewInformacion
                // are hidden, PFuture is left untouched, and no rotation starts.
                RadTileViewInformacion.Visibility = Visibility.Collapsed;
                PFutureNoLicenseFirstBanner.Visibility = Visibility.Collapsed;
                PFutureNoLicenseSecondBanner.Visibility = Visibility.Collapsed;
                PFutureNoLicenseThirdBanner.Visibility = Visibility.Collapsed;
                return;
            }
            else if (instance.IsAuthenticate && string.IsNullOrEmpty(Parameters.Default.License))
            {
                // Authenticated without a license: only the first no-license banner remains, and
                // the cycle covers just the three no-license banners.
                PFuture.Visibility = Visibility.Collapsed;
                RadTileViewInformacion.Visibility = Visibility.Collapsed;
                PFutureNoLicenseSecondBanner.Visibility = Visibility.Collapsed;
                PFutureNoLicenseThirdBanner.Visibility = Visibility.Collapsed;
                _bannerStates = BannerStates.OnlyLicenseBanners;
            }
            else if (!instance.IsAuthenticate && string.IsNullOrEmpty(Parameters.Default.License))
            {
                // Neither condition holds: PFuture is left as the starting banner and is included
                // in the cycle.
                PFutureNoLicenseFirstBanner.Visibility = Visibility.Collapsed;
                PFutureNoLicenseSecondBanner.Visibility = Visibility.Collapsed;
                PFutureNoLicenseThirdBanner.Visibility = Visibility.Collapsed;
                RadTileViewInformacion.Visibility = Visibility.Collapsed;
                _bannerStates = BannerStates.AuthAndLicenseBanners;
            }
        
            // Reached only by the two no-license branches.
            CheckTimer();
        }

        /// <summary>
        /// Does nothing while a timer exists, so repeated calls never stack timers or subscribe
        /// Timer_Tick twice.
        /// </summary>
        private void CheckTimer()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += Timer_Tick;
                _timer.Interval = TimeSpan.FromSeconds(1);
                _timer.Start();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The zero check runs before the decrement, so from 10 it takes ten ticks to reach
            // zero and the eleventh makes the change, about 11 seconds per banner.
            if (_totalTime.Equals(TimeSpan.Zero))
            {
                _timer.Stop();
                // Unsubscribing before dropping the reference keeps the old timer from calling
                // this handler again.
                _timer.Tick -= Timer_Tick;
                _timer = null;
                _totalTime = new TimeSpan(0, 0, 10);

                ResolveVisibility();
                CheckTimer();
                return;
            }

            _totalTime = _totalTime.Add(TimeSpan.FromSeconds(-1));
        }

        /// <summary>
        /// Moves visibility from the banner now shown to the next one in the chosen cycle, one step
        /// per call through the else-if chain. IsVisible is false for anything not actually
        /// displayed, such as when this control is out of the visual tree or an ancestor is hidden;
        /// in that case no branch matches and nothing changes.
        /// </summary>
        private void ResolveVisibility()
        {
            switch (_bannerStates)
            {
                case BannerStates.OnlyLicenseBanners:
                    if (PFutureNoLicenseFirstBanner.IsVisible)
                    {
                        PFutureNoLicenseFirstBanner.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseSecondBanner.Visibility = Visibility.Visible;
                    }
                    else if (PFutureNoLicenseSecondBanner.IsVisible)
                    {
                        PFutureNoLicenseSecondBanner.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseThirdBanner.Visibility = Visibility.Visible;
                    }
                    else if (PFutureNoLicenseThirdBanner.IsVisible)
                    {
                        PFutureNoLicenseThirdBanner.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseFirstBanner.Visibility = Visibility.Visible;
                    }
                    break;
                case BannerStates.AuthAndLicenseBanners:
                    if (PFuture.IsVisible)
                    {
                        PFuture.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseFirstBanner.Visibility = Visibility.Visible;
                    }
                    else if (PFutureNoLicenseFirstBanner.IsVisible)
                    {
                        PFutureNoLicenseFirstBanner.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseSecondBanner.Visibility = Visibility.Visible;
                    }
                    else if (PFutureNoLicenseSecondBanner.IsVisible)
                    {
                        PFutureNoLicenseSecondBanner.Visibility = Visibility.Collapsed;
                        PFutureNoLicenseThirdBanner.Visibility = Visibility.Visible;
                    }
                    else if (PFutureNoLicenseThirdBanner.IsVisible)
                    {
                        PFutureNoLicenseThirdBanner.Visibility = Visibility.Collapsed;
                        PFuture.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }

        private void lstCumpleaños3c_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens if no row is selected or the row is of another type.
            if (!(lstCumpleaños3c.SelectedItem is ClienteSearchResult row))
            {
                return;
            }

            var value = row.ClienteID;

            // The client ID goes to PantallaController.Show under the key "clienteID", together
            // with the ClienteController type.
            var parameters = new Dictionary<string, object>();
            parameters.Add("clienteID", value);
            PantallaController.Show(typeof(ClienteController), parameters);
        }

        /// <summary>
        /// Stops and unhooks the timer so no later tick can rebuild it; a second call finds it null
        /// and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
                _totalTime = new TimeSpan(0, 0, 10);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            new ProximasCitasEmail().CustomShowDialog();
        }

        private void Button_Right_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the layout space of these lists, so the swap
            // doesn't shift surrounding elements.
            lstCitas2c.Visibility = Visibility.Hidden;
            lstCitas3cA.Visibility = Visibility.Hidden;
            lstCitas2cL.Visibility = Visibility.Visible;
            lstCitas3cL.Visibility = Visibility.Visible;
            // Sunday is skipped: if today is Saturday, tomorrow is Sunday and the header shows
            // Monday's date in the current culture's short format.
            DateTime date = DateTime.Today.AddDays(1);

            if (date.Date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }

            RadTitlecita.Header = "Próximas citas " + date.Date.ToShortDateString();
        }

        private void Button_Left_Click(object sender, RoutedEventArgs e)
        {
            // Restores the lists and header that Button_Right_Click replaced.
            lstCitas2cL.Visibility = Visibility.Hidden;
            lstCitas3cL.Visibility = Visibility.Hidden;
            lstCitas2c.Visibility = Visibility.Visible;
            lstCitas3cA.Visibility = Visibility.Visible;
            RadTitlecita.Header = "Citas del día";
        }
    }
}
