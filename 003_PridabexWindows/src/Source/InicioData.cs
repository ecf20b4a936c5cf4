/*
 * View model for the home screen. It provides version text, plus an info header and body that
 * depend on the license check: demo limits when it fails, or a randomly chosen tip when it passes.
 * Today's appointments, upcoming appointments, birthdays and low-stock items are collection views
 * read from NotificationHoyCache on every access. A view over an in-memory ad list is created
 * lazily, and whether that list has entries changes how the tip text is split into lines. A
 * background timer calls the license check one minute after construction and then every 24 hours.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Threading;
using System.Reflection;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using System.Windows.Controls;

namespace Pridabex.Windows.Source
{
    class InicioData : ViewModelBase
    {
        /// <summary>
        /// System.Threading.Timer, so its callback runs on a thread-pool thread rather than the UI
        /// thread. Holding it in a field keeps it from being garbage collected while this object
        /// lives.
        /// </summary>
        private readonly Timer _timerAdvertising;
        private List<String> _ads;
        private CollectionView _adsView;

        #region Constructor
        public InicioData()
        {
            _ads = new List<string>();

            _timerAdvertising = new Timer(TimerAdvertisingExecute);
            // Due time of one minute, then a period of 24 hours.
            _timerAdvertising.Change(new TimeSpan(0, 1, 0), new TimeSpan(24, 0, 0));

            CheckSystem();
        }
        #endregion

        #region Private Methods
        void CheckSystem()
        {
        }
        #endregion


        #region Public Properties

        //----Versión del producto
        public string VersionString
        {
            get
            {
                // Produces the full four-part assembly version followed directly by "CE", with no
                // space between them.
                return string.Format("Versión {0}CE", Assembly.GetExecutingAssembly().GetName().Version);
            }
        }

        public string TipoVersionString
        {
            get
            {
                return "Versión Express    ";
            }
        }

        public string HeaderInfo
        {
            get
            {
                if (Service.Licensing.IsValid())
                    return "Consejos";
                else
                    return "Información";
            }
        }

        public string BodyInfo
        {
            get
            {
                // Four demo-limit resource strings, with a blank line after the first one.
                if (!Service.Licensing.IsValid())
                    return Localization.TextResources.limiteDemo1 + Environment.NewLine + Environment.NewLine + Localization.TextResources.limiteDemo2 + Environment.NewLine + Localization.TextResources.limiteDemo3 + Environment.NewLine + Localization.TextResources.limiteDemo4;

                // Next(1, 6) excludes its upper bound and returns 1 to 5, and 5 falls to the
                // default tip. A new time-seeded Random is made on each read, so each binding
                // refresh may show a different tip.
                Random generator = new Random();
                int num = generator.Next(1, 6);

                return TextResources.Sabiasque + Environment.NewLine + ConsejoAleatorio(num);
            }
        }

        //----Citas
        public CollectionView CitasHoy
        {
            get
            {
                return NotificationHoyCache.CitasHoyView;
            }
        }

        public CollectionView ProximaCitas
        {
            get
            {
                return NotificationHoyCache.ProximaCitas;
            }
        }

        public CollectionView CumpleañosHoy
        {
            get
            {
                return NotificationHoyCache.CumpleañosHoyView;
            }
        }

        public CollectionView BajoStockHoy
        {
            get
            {
                return NotificationHoyCache.BajoStockHoyView;
            }
        }

        public CollectionView AnunciosView
        {
            get
            {
                if (_adsView == null)
                {
                    // The shared default view of the list is fetched once and cached in the field.
                    _adsView = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ads);
                }
                return _adsView;
            }
        }
        #endregion

        #region Public Methods
        //----Genera un consejo
        public string ConsejoAleatorio(int id)
        {
            // Each tip starts with a line break. When _ads has entries, every part goes on its own
            // line. When it is empty, some parts are joined: with a space in case 1, and directly
            // in cases 3 and 5. Any id other than 1 to 4, including 0 or a negative number,
            // returns the fifth tip.
            switch (id)
            {
                case 1:
                    if (_ads.Count > 0)
                        return Environment.NewLine + TextResources.consejo_1_1 + Environment.NewLine + TextResources.consejo_1_2 + Environment.NewLine + TextResources.consejo_1_3;
                    else
                        return Environment.NewLine + TextResources.consejo_1_1 + Environment.NewLine + TextResources.consejo_1_2 + " " + TextResources.consejo_1_3;
                case 2:
                    return Environment.NewLine + TextResources.consejo_2_1 + Environment.NewLine + TextResources.consejo_2_2 + Environment.NewLine + TextResources.consejo_2_3;
                case 3:
                    if (_ads.Count > 0)
                        return Environment.NewLine + TextResources.consejo_3_1_1 + Environment.NewLine + TextResources.consejo_3_1_2 + Environment.NewLine + TextResources.consejo_3_2_1 + Environment.NewLine + TextResources.consejo_3_2_2 + Environment.NewLine + TextResources.consejo_3_3_1 + Environment.NewLine + TextResources.consejo_3_3_2;
                    else
                         return Environment.NewLine + TextResources.consejo_3_1_1 + TextResources.consejo_3_1_2 + Environment.NewLine + TextResources.consejo_3_2_1 + TextResources.consejo_3_2_2 + Environment.NewLine + TextResources.consejo_3_3_1 + TextResources.consejo_3_3_2;
                case 4:
                    return Environment.NewLine + TextResources.consejo_4_1 + Environment.NewLine + TextResources.consejo_4_2 + Environment.NewLine + TextResources.consejo_4_3;
                default:
                    if (_ads.Count > 0)
                        return Environment.NewLine + TextResources.consejo_5_1 + Environment.NewLine + TextResources.consejo_5_2 + Environment.NewLine + TextResources.consejo_5_3_1 + Environment.NewLine + TextResources.consejo_5_3_2;
                    else
                        return Environment.NewLine + TextResources.consejo_5_1 + Environment.NewLine + TextResources.consejo_5_2 + Environment.NewLine + TextResources.consejo_5_3_1 + TextResources.consejo_5_3_2;
            }
        }
        #endregion

        #region Events
        private void TimerAdvertisingExecute(object state)
        {
            // Runs on a thread-pool thread, and the result of the check is discarded.
            Service.Licensing.IsValid();
        }

        void FindAllAdsCallBack(IAsyncResult ar)
        {
        }

        #endregion
    }
}
