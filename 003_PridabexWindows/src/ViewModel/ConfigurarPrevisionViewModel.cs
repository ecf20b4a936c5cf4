/*
 * Backs the dialog that fills a named forecast with data copied from a chosen past date range.
 * DataCopyCommand checks the range and then starts a ForecastDataCopy. While the copy runs, the
 * date controls are hidden and the progress area is shown. The copy's events update the progress
 * text and bar. On success IsDialogClose is set to close the dialog; on cancel the controls come
 * back and the dialog stays open.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Win32;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Source;
using Pridabex.Windows.Localization;
using System.Windows.Forms;
namespace Pridabex.Windows.ViewModel
{
    class ConfigurarPrevisionViewModel : ViewModelBase
    { 
        #region Fields

        /// <summary>
        /// Null until the copy finishes successfully; the view watches it to know when to close.
        /// </summary>
        bool? _blnIsDialogClose;
        /// <summary>
        /// Kept in a field so that DataCopyCompleted can read IsCanceled from the instance that
        /// raised the event.
        /// </summary>
        ForecastDataCopy _dataCopy;
        readonly string _forecastName;
        DateTime _fechaFinal;
        DateTime _fechaInicial;
        bool _isLoading;
        bool _isControl;
        string _infoProgress;
        string _infoPercentage;
        int _cantProgress;

        #endregion

        #region Constructor

        public ConfigurarPrevisionViewModel(string forecastName)
        {
            _forecastName = forecastName;
            // Defaults to the last 30 days up to yesterday. For example, if today is the 31st, the
            // range is the 1st to the 30th, which already passes the "before today" check.
            _fechaInicial = DateTime.Now.Date.AddDays(-30);
            _fechaFinal = DateTime.Now.Date.AddDays(-1);
            _isControl = true;
            _isLoading = false;
            _infoProgress = "0 % Completado";
        }
        #endregion

        #region Public Members

        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;

                OnPropertyChanged("IsDialogClose");
            }
        }

        public DateTime FechaInicial
        {
            get { return _fechaInicial; }
            set
            {
                _fechaInicial = value;
                OnPropertyChanged("FechaInicial");
            }
        }

        public DateTime FechaFinal
        {
            get { return _fechaFinal; }
            set
            {
                _fechaFinal = value;
                OnPropertyChanged("FechaFinal");
            }
        }

        /// <summary>
        /// IsLoading and IsControl are opposite visibility flags for the progress area and the
        /// input controls; they have no setters, so each change to their fields is followed by a
        /// manual OnPropertyChanged.
        /// </summary>
        public Visibility IsLoading
        {
            get { return _isLoading ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility IsControl
        {
            get { return _isControl ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string InfoProgress
        {
            get { return _infoProgress; }
            set
            {
                if (_infoProgress == value) { return; }
                _infoProgress = value;
                OnPropertyChanged("InfoProgress");
            }
        }

        public string InfoPercentage
        {
            get { return _infoPercentage; }
            set
            {
                if (_infoPercentage == value) { return; }
                _infoPercentage = value;
                OnPropertyChanged("InfoPercentage");
            }
        }

        public int CantProgress
        {
            get { return _cantProgress; }
            set
            {
                if (_cantProgress == value) { return; }
                _cantProgress = value;
                OnPropertyChanged("CantProgress");
            }
        }

        #endregion
        #region Private methods

        private void DataCopyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            InfoProgress = e.UserState.ToString();
            CantProgress = e.ProgressPercentage;
            // Builds the label from the raw percentage, for example 40 becomes "40 % Completado",
            // while UserState supplies the step description.
            InfoPercentage = e.ProgressPercentage + " % Completado";
        }

        private  void DataCopyCompleted(object sender, EventArgs e)
        {
            if (_dataCopy.IsCanceled)
            {
                InfoProgress = "Proceso Cancelado por el usuario";
                _isLoading = false;
                _isControl = true;
                OnPropertyChanged("IsLoading");
                OnPropertyChanged("IsControl");
                return;
            }
            
            InfoProgress = "Proceso finalizado con éxito";
            _isLoading = false;
            _isControl = true;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsControl");
            IsDialogClose = true;
        }
        #endregion

        #region Commands

        public ICommand DataCopyCommand
        {
            get
            {
                if (_dataCopyCommand == null)
                { _dataCopyCommand = new DelegateCommand(DataCopyCommandExecute); }
                return _dataCopyCommand;
            }
        }
        void DataCopyCommandExecute()
        {

            // The checks run in order, and the first one that fails shows its warning and stops: a
            // reversed range, any date today or later, and then overlap with existing forecast
            // lines.
            if (_fechaFinal < _fechaInicial)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if ((_fechaFinal >= DateTime.Now.Date) || (_fechaInicial >= DateTime.Now.Date) )
            {
                MessageBoxPridaBex.Show(TextResources.ErrorFechaFinalMaxima, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The final date is widened to its last second (23:59:59) so that the whole day
            // counts. A line overlaps if it starts before that moment and ends after the initial
            // date. For example, a selection from the 1st to the 10th collides with a line from
            // the 10th at noon to the 12th.
            if (ForecastFileManager.GetPrevisionesLineaList(_forecastName).Any(pl => ((_fechaFinal.AddDays(1).AddSeconds(-1) > pl.StartDate) 
                && (_fechaInicial < pl.EndDate))))
            {
                MessageBoxPridaBex.Show(TextResources.ErrorPrevisionContenido, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _isLoading = true;
            _isControl = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsControl");

            // Passes the same end-of-day bound that the overlap test used, so the copied range
            // matches the range that was checked.
            _dataCopy = new ForecastDataCopy(_forecastName, _fechaInicial, _fechaFinal.AddDays(1).AddSeconds(-1));
            _dataCopy.ProgressChanged += DataCopyProgressChanged;
            _dataCopy.Completed += DataCopyCompleted;
            
            _dataCopy.TransferData();
        }
        DelegateCommand _dataCopyCommand;
        #endregion
    }
}
