/*
 * Lets the user view and edit how customer loyalty points work: the points mode (off, by
 * conversion or by percentage), the conversion factors, the percentage tiers and how long points
 * stay valid. Values come from two stores. The mode and the percentage tiers are read through the
 * ISistema service and written with Service.Common.Update into the "ParametroSistema" table. The
 * conversion factors, decimals flag and expiration are kept in Parameters.Default. Changing the
 * mode is refused while the current till has an open session; CheckIfCajaOpened decides this at
 * construction and again on every Activate.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Services.Client;
using Pridabex.Windows.Properties;
using Pridabex.Windows.Source;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Two classes named Parameters are in use: Parameters.Default from the Properties namespace
    /// holds local values, while ixsaNex.Pridabex.Biz.Parameters supplies the keys of system
    /// parameter rows, which is why the latter is always written out in full.
    /// </summary>
    class ConfigPuntosViewModel : ViewModelBase, IVMNavigable
    {
        /// <summary>
        /// Created lazily by ChangePointExpirationCommand; it stays null until the view first asks
        /// for the command, so PointExpiration has to check it before raising CanExecuteChanged.
        /// </summary>
        DelegateCommand _changePointExpirationCommand;
        /// <summary>
        /// Pending expiration value being edited; it only reaches
        /// Parameters.Default.CaducidadPuntosCliente when the command runs and the user confirms.
        /// </summary>
        int _pointExpiration;
        ISistema _sistema;
        /// <summary>
        /// Set only by CheckIfCajaOpened; true when there is no till history record or the last one
        /// has a closing date.
        /// </summary>
        private bool _isEditPossible;

        public ConfigPuntosViewModel()
        {
            // Starts from the stored value, so the command's CanExecute is false until the user
            // types a different number.
            _pointExpiration = Parameters.Default.CaducidadPuntosCliente;
            _sistema = Service.Sistema;
            CheckIfCajaOpened();
        }

        public void Activate(object parameter)
        {
            // Rechecks the till state each time the view is navigated to, since the till may have
            // been opened or closed while the view was away.
            CheckIfCajaOpened();
        }
        public void Desactivate(object parameter)
        { }

        public bool IsEditPossible
        {
            get { return _isEditPossible; }
        }

        /// <summary>
        /// Read from the system parameter on every get, so it always reflects the stored row rather
        /// than a cached value; 0, 1 and 2 map to the three Is* mode flags below.
        /// </summary>
        public int PuntosModo
        {
            get
            {
                return _sistema.GetParametro<int>(ixsaNex.Pridabex.Biz.Parameters.PuntosModo);
            }
            set
            {
                if (value < 0 && value > 2) { throw new ArgumentException(); }
                // When a till session is open the new value is dropped and only a warning is
                // shown; nothing is written.
                if (_isEditPossible == false)
                {
                    MessageBoxPridaBex.Show("No es posible editar la configuración de puntos con la caja abierta. Por favor cierre la caja previamente.", "Pridabex",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosModo);
                }

                // Raised even when the write was refused: the binding then re-reads the getter,
                // which returns the unchanged stored mode, so the radio buttons snap back to the
                // real setting.
                OnPropertyChanged("PuntosModo");
                OnPropertyChanged("IsPuntosDesactivado");
                OnPropertyChanged("IsPuntosConversion");
                OnPropertyChanged("IsPuntosPorcentaje");
            }
        }


        #region Puntos por conversion

        public bool PermiteDecimales
        {
            get { return Parameters.Default.PuntosPermiteDecimales; }
            set
            {
                Parameters.Default.PuntosPermiteDecimales = value;
                OnPropertyChanged("PermiteDecimales");
            }
        }
        
        /// <summary>
        /// The three mode flags act as a radio group over PuntosModo. Their setters ignore false,
        /// because clearing one option is a side effect of selecting another, and only a true value
        /// picks a mode. Each setter goes through PuntosModo, so it is also subject to the
        /// open-till check.
        /// </summary>
        public bool IsPuntosDesactivado
        {
            get { return PuntosModo == 0; }
            set
            {
                if (value)
                {
                    PuntosModo = 0;
                    OnPropertyChanged("IsPuntosDesactivado");
                    OnPropertyChanged("IsPuntosConversion");
                    OnPropertyChanged("IsPuntosPorcentaje");
                }
            }
        }
        public bool IsPuntosConversion
        {
            get { return PuntosModo == 1; }
            set
            {
                if (value)
                {
                    PuntosModo = 1;
                    OnPropertyChanged("IsPuntosDesactivado");
                    OnPropertyChanged("IsPuntosConversion");
                    OnPropertyChanged("IsPuntosPorcentaje");
                }
            }
        }
        public bool IsPuntosPorcentaje
        {
            get { return PuntosModo == 2; }
            set
            {
                if (value)
                {
                    PuntosModo = 2;
                    OnPropertyChanged("IsPuntosDesactivado");
                    OnPropertyChanged("IsPuntosConversion");
                    OnPropertyChanged("IsPuntosPorcentaje");
                }
            }
        }

        /// <summary>
        /// Changing the value re-evaluates whether the command can run, which enables the apply
        /// button only while the value differs from the stored one.
        /// </summary>
        public int PointExpiration
        {
            get { return _pointExpiration; }
            set
            {
                if (_pointExpiration == value) { return; }
                _pointExpiration = value;
                if (_changePointExpirationCommand != null)
                {
                    _changePointExpirationCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The conversion factors are read from and written to Parameters.Default right away, with
        /// no confirmation step and no check on the till state.
        /// </summary>
        public double ConversionMonedas
        {
            get { return Parameters.Default.ConversionMonedas; }
            set
            {
                Parameters.Default.ConversionMonedas = value;
                OnPropertyChanged("ConversionMonedas");
            }
        }
        public double ConversionPuntosProdPelu
        {
            get { return Parameters.Default.ConversionPuntosProdPelu; }
            set
            {
                Parameters.Default.ConversionPuntosProdPelu = value;
                OnPropertyChanged("ConversionPuntosProdPelu");
            }
        }
        public double ConversionPuntosProdEstet
        {
            get { return Parameters.Default.ConversionPuntosProdEstet; }
            set
            {
                Parameters.Default.ConversionPuntosProdEstet = value;
                OnPropertyChanged("ConversionPuntosProdEstet");
            }
        }
        public double ConversionPuntosServPelu
        {
            get { return Parameters.Default.ConversionPuntosServPelu; }
            set
            {
                Parameters.Default.ConversionPuntosServPelu = value;
                OnPropertyChanged("ConversionPuntosServPelu");
            }
        }
        public double ConversionPuntosServEstet
        {
            get { return Parameters.Default.ConversionPuntosServEstet; }
            set
            {
                Parameters.Default.ConversionPuntosServEstet = value;
                OnPropertyChanged("ConversionPuntosServEstet");
            }
        }
        public double ConversionPuntosBonoPelu
        {
            get { return Parameters.Default.ConversionPuntosBonoPelu; }
            set
            {
                Parameters.Default.ConversionPuntosBonoPelu = value;
                OnPropertyChanged("ConversionPuntosBonoPelu");
            }
        }
        public double ConversionPuntosBonoEstet
        {
            get { return Parameters.Default.ConversionPuntosBonoEstet; }
            set
            {
                Parameters.Default.ConversionPuntosBonoEstet = value;
                OnPropertyChanged("ConversionPuntosBonoEstet");
            }
        }
        #endregion

        #region Puntos por porcentaje
        /// <summary>
        /// Each percentage tier is read from its system parameter on every get, and the setter
        /// writes straight to the matching "ParametroSistema" row, using "valor" as the column and
        /// "parametroSistemaID" as the key, before notifying the view.
        /// </summary>
        public double PorcentajeProdPeluN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN1);
                OnPropertyChanged("PorcentajeProdPeluN1");
            }
        }
        public double PorcentajeProdPeluN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN2);
                OnPropertyChanged("PorcentajeProdPeluN2");
            }
        }
        public double PorcentajeProdPeluN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdPeluN3);
                OnPropertyChanged("PorcentajeProdPeluN3");
            }
        }
        public double PorcentajeProdEsteN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN1);
                OnPropertyChanged("PorcentajeProdEsteN1");
            }
        }
        public double PorcentajeProdEsteN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN2);
                OnPropertyChanged("PorcentajeProdEsteN2");
            }
        }
        public double PorcentajeProdEsteN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeProdEsteN3);
                OnPropertyChanged("PorcentajeProdEsteN3");
            }
        }
        public double PorcentajeServPeluN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN1);
                OnPropertyChanged("PorcentajeServPeluN1");
            }
        }
        public double PorcentajeServPeluN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN2);
                OnPropertyChanged("PorcentajeServPeluN2");
            }
        }
        public double PorcentajeServPeluN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServPeluN3);
                OnPropertyChanged("PorcentajeServPeluN3");
            }
        }
        public double PorcentajeServEsteN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN1);
                OnPropertyChanged("PorcentajeServEsteN1");
            }
        }
        public double PorcentajeServEsteN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN2);
                OnPropertyChanged("PorcentajeServEsteN2");
            }
        }
        public double PorcentajeServEsteN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeServEsteN3);
                OnPropertyChanged("PorcentajeServEsteN3");
            }
        }
        public double PorcentajeBonoPeluN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN1);
                OnPropertyChanged("PorcentajeBonoPeluN1");
            }
        }
        public double PorcentajeBonoPeluN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN2);
                OnPropertyChanged("PorcentajeBonoPeluN2");
            }
        }
        public double PorcentajeBonoPeluN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoPeluN3);
                OnPropertyChanged("PorcentajeBonoPeluN3");
            }
        }
        public double PorcentajeBonoEsteN1
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN1); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN1);
                OnPropertyChanged("PorcentajeBonoEsteN1");
            }
        }
        public double PorcentajeBonoEsteN2
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN2); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN2);
                OnPropertyChanged("PorcentajeBonoEsteN2");
            }
        }
        public double PorcentajeBonoEsteN3
        {
            get { return _sistema.GetParametro<double>(ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN3); }
            set
            {
                Service.Common.Update("ParametroSistema", "valor", value, "parametroSistemaID", ixsaNex.Pridabex.Biz.Parameters.PuntosPorcentajeBonoEsteN3);
                OnPropertyChanged("PorcentajeBonoEsteN3");
            }
        }
        #endregion

        #region Commands
        #region ChangePointExpiration
        /// <summary>
        /// Built on first access so that the CanExecute delegate exists before PointExpiration
        /// tries to refresh it.
        /// </summary>
        public ICommand ChangePointExpirationCommand
        {
            get
            {
                if (_changePointExpirationCommand == null)
                { _changePointExpirationCommand = new DelegateCommand(ChangePointExpirationCommandExecute, ChangePointExpirationCommandCanExecute); }
                return _changePointExpirationCommand;
            }
        }
        void ChangePointExpirationCommandExecute()
        {
            // The first confirmation; cancelling here leaves both the stored value and the
            // customers untouched.
            if (MessageBoxPridaBex.Show(TextResources.QuestionModificarCaducidadPuntos, "Pridabex", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning) != MessageBoxResult.OK) { return; }

            bool recoverLost = false;
            // Because && binds tighter than ||, this reads as (new > stored and stored > 0) or new
            // == 0. For example, going from 30 to 60 asks whether to recover points, as does any
            // change to 0 (no expiry). Going from 0 to 30 or from 60 to 30 does not ask.
            if (_pointExpiration > Parameters.Default.CaducidadPuntosCliente && Parameters.Default.CaducidadPuntosCliente > 0 || _pointExpiration == 0)
            {
                if (MessageBoxPridaBex.Show(TextResources.QuestionRecuperarCaducidadPuntos, "Pridabex", MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning) == MessageBoxResult.OK)
                {
                    recoverLost = true;
                }
            }
            // The new value is stored before the update window opens, so that window and
            // CanExecute both see the new setting; after this the command is disabled until the
            // value is edited again.
            Parameters.Default.CaducidadPuntosCliente = _pointExpiration;
            // Opens the modal customer points update with the recovery choice from above; the call
            // returns only when that window closes.
            Source.ModalWindowExtensions.CustomShowDialog(new ActualizarCaducidadPuntosClientesView(false, recoverLost));
        }
        bool ChangePointExpirationCommandCanExecute()
        {
            return _pointExpiration != Parameters.Default.CaducidadPuntosCliente;
        }
        #endregion
        #endregion 
        #region Private methods

        /// <summary>
        /// Looks up the latest till history record for the current till, CajaManager.Current.Key.
        /// An open session means a record with no FechaCierre. The check also raises IsEditPossible
        /// so the view refreshes.
        /// </summary>
        private void CheckIfCajaOpened()
        {
            var cajaHistorico = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
            _isEditPossible = cajaHistorico == null || (cajaHistorico != null && cajaHistorico.FechaCierre != null);
            OnPropertyChanged("IsEditPossible");
        }

        #endregion
    }
}
