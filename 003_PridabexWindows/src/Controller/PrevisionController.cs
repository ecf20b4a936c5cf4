/*
 * Drives the screen for editing forecasts ("previsiones") and comparing them with actual sales.
 * DetailContent builds the Prevision view once, on first access, and wires its events and
 * commands; every other member reads `_detailContent`, so that getter must run first. A search
 * result selected through OnExecSearch and OnSearchCurrentChanged loads `_current`, and
 * RefreshCurrent shows it. OnSearchCurrentChangedAsync then fetches the forecast lines, and
 * OnRefreshCurrentAsync binds them and sets the comparison range. SetCompDates and RefreshCompare
 * build forecast-versus-actual rows on the thread pool. `_compRequestId` makes sure only the
 * newest comparison reaches the list, and `_compFreezedtpEvents` keeps programmatic date changes
 * from being treated as user edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz.Logging;
using Pridabex.Services.Client;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Input;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Edit controller for one forecast record; create, delete, rename, import and export all go
    /// through ForecastFileManager and are keyed by the forecast's name.
    /// </summary>
    class PrevisionController : EditBaseController
    {
        #region Class - PrevisionDataAsync

        /// <summary>
        /// Carries the lines loaded in OnSearchCurrentChangedAsync to OnRefreshCurrentAsync as the
        /// untyped dataResult object.
        /// </summary>
        internal class PrevisionDataAsync
        {
             /// <summary>
             /// Lines of the forecast; an empty list leaves the configure and compare tabs
             /// disabled.
             /// </summary>
             public List<ForecastCopyDataRow> LstPrevisionLinea;
        }

        #endregion

        #region Variables Privadas

        /// <summary>
        /// Record on screen, or null when none is selected, after a delete, or when a result has an
        /// empty name; several handlers read its Nombre directly.
        /// </summary>
        private PrevisionRow _current;

        /// <summary>
        /// Created lazily by DetailContent and never replaced afterwards.
        /// </summary>
        private Prevision _detailContent;
        /// <summary>
        /// Progress dialog for the running ForecastDataChange; OperationCompleted closes it.
        /// </summary>
        private Loading _loading;

        /// <summary>
        /// Name captured when the name box gains focus; DoUpdate renames from this value to the
        /// bound `_current.Nombre`.
        /// </summary>
        private string _oldPrevisionName;
        /// <summary>
        /// Name of the last loaded record, set in OnSearchCurrentChangedAsync; DoUpdate restores it
        /// when the name box is emptied, and ValidateCurrent accepts it as a fallback name.
        /// </summary>
        private string _previsionName;

        /// <summary>
        /// Created on first read of SearchParams; OnExecSearch reads the field directly.
        /// </summary>
        private PrevisionSearchParams _params;

        #endregion

        public PrevisionController()
        {
            // Selects the forecast log source for this controller.
            LOG_NAME = NLogSources.ForeCast;
        }

        #region DetailContent

        protected override Control DetailContent
        {
            get
            {
                // The view and all its handlers and command bindings are created only once, inside
                // this null check, so no event is subscribed twice.
                if (_detailContent == null)
                {
                    _detailContent = new Prevision(this);
                    Classic = true;
                    // Default apply range is the last 30 days up to now, matching the fallbacks
                    // BtnApplyClick uses when a picker is empty.
                    _detailContent.dtpApplyStart.SelectedDate = DateTime.Now.Date.AddDays(-30);
                    _detailContent.dtpApplyEnd.SelectedDate = DateTime.Now;
                    InitCommandBinding();

                    _detailContent.txtNombre.GotFocus += TxtNombreGotFocus;
                    _detailContent.btnApply.Click += BtnApplyClick;
                    _detailContent.btnRevert.Click += btnRevert_Click;

                    // Percent mode is the default, so BtnApplyClick reads txtPorcentaje unless the
                    // amount option is chosen.
                    _detailContent.rbApplyPercent.IsChecked = true;

                    _detailContent.dtCompFechaInicio.SelectionChanged += dtCompFecha_SelectionChanged;
                    _detailContent.dtCompFechaFin.SelectionChanged += dtCompFecha_SelectionChanged;

                    // Default discount limits. A maximum of 0 turns off the
                    // increment-versus-maximum check in BtnApplyClick, so the global pair (10, 0)
                    // passes by default.
                    _detailContent.txtDescLineaInc.Value = 10;
                    _detailContent.txtDescLineaMax.Value = 20;
                    _detailContent.txtDescGlobalInc.Value = 10;
                    _detailContent.txtDescGlobalMax.Value = 0;
                }
                return _detailContent;
            }
        }

        #endregion

        #region Current

        /// <summary>
        /// Read-only view of `_current`; RefreshCompare reads it both for its null check and as the
        /// state passed to the worker.
        /// </summary>
        public PrevisionRow Current
        {
            get { return _current; }
        }

        #endregion

        #region InitCommandBinding

        /// <summary>
        /// Registers each command on Content with an executed handler and a can-execute handler;
        /// WPF re-queries the can-execute handlers to enable or disable the matching buttons.
        /// </summary>
        private void InitCommandBinding()
        {
            CommandBinding cmBindingDetail1 =
                new CommandBinding(PrevisionCommands.AddContenido, AddContenidoCommandHandler,
                                   AddContenidoCanExcecuteHandler);

            Content.CommandBindings.Add(cmBindingDetail1);

            CommandBinding cmBindingDetail2 =
                new CommandBinding(PrevisionCommands.VerInforme, VerInformeCommandHandler,
                                   VerInformeCanExcecuteHandler);

            Content.CommandBindings.Add(cmBindingDetail2);

            CommandBinding cmBindingDetail3 =
          new CommandBinding(PrevisionCommands.Importar, ImportarCommandHandler,
                             ImportarCanExcecuteHandler);

            Content.CommandBindings.Add(cmBindingDetail3);

            CommandBinding cmBindingDetail4 =
                new CommandBinding(PrevisionCommands.Exportar, ExportarCommandHandler,
                                   ExportarCanExcecuteHandler);

            Content.CommandBindings.Add(cmBindingDetail4);

            // Period commands for the comparison tab: six fixed period sizes plus previous/next
            // navigation over the reference date.
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.DayView, CompDayCommandHandler, CompDayCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.WeekView, CompWeekCommandHandler, CompWeekCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.FortnightView, CompFortnightCommandHandler, CompFortnightCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.MonthView, CompMonthCommandHandler, CompMonthCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.TrimestreView, CompTrimestreCommandHandler, CompTrimestreCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.YearView, CompYearCommandHandler, CompYearCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.Prev, CompPrevCommandHandler, CompPrevCanExecuteHandler));
            Content.CommandBindings.Add(new CommandBinding(ReportCommands.Next, CompNextCommandHandler, CompNextCanExecuteHandler));
        }

        #endregion

        #region RefreshCurrent

        /// <summary>
        /// Clears both grids before rebinding so no data from the previous record stays visible.
        /// Incrementing `_compRequestId` makes any comparison still running for the old record drop
        /// its result when it finishes.
        /// </summary>
        private void RefreshCurrent()
        {
            _detailContent.lstDatos.ItemsSource = null;
            _detailContent.lstDataCompare.ItemsSource = null;
            _compRequestId++;

            if (_current != null)
            {
                _detailContent.DataContext = _current;
                ((FormBase)base.Content).grdMain.IsEnabled = true;
                // A record in state "Borrador", such as the one OnInitInsert creates, keeps the
                // configure and compare tabs disabled. OnRefreshCurrentAsync can enable them again
                // when it finds forecast lines.
                if (_current.Estado != "Borrador")
                {
                    _detailContent.tbiConfigurar.IsEnabled = true;
                    _detailContent.tbiComparador.IsEnabled = true;
                }
                else
                {
                    _detailContent.tbiConfigurar.IsEnabled = false;
                    _detailContent.tbiComparador.IsEnabled = false;
                }

                // The toolbar follows the same enabled state as the main grid.
                if (base.Content as FormBase != null)
                {
                    ((FormBase)base.Content).toolMain.IsEnabled = true;
                }
            }
            else
            {
                // With no record, the bindings are cleared and the editing grid, the tabs and the
                // toolbar are all disabled.
                _detailContent.DataContext = null;
                ((FormBase)base.Content).grdMain.IsEnabled = false;
                _detailContent.tbiConfigurar.IsEnabled = false;
                _detailContent.tbiComparador.IsEnabled = false;
                if (base.Content as FormBase != null)
                {
                    ((FormBase)base.Content).toolMain.IsEnabled = false;
                }
            }
        }

        #endregion

        #region EventHandlers

        private void TxtNombreGotFocus(object sender, RoutedEventArgs e)
        {
            // Saved before the user edits the name, because the binding will already hold the new
            // name when DoUpdate runs the rename.
            _oldPrevisionName = _detailContent.txtNombre.Text;
        }

        /// <summary>
        /// Collects the apply options, rejects a zero quantity and inconsistent discount limits
        /// with a warning, asks for confirmation, then starts a ForecastDataChange and shows the
        /// Loading dialog until OperationCompleted closes it.
        /// </summary>
        private void BtnApplyClick(object sender, RoutedEventArgs e)
        {
            ForecastDataChange.LineaType lt = ForecastDataChange.LineaType.Todos;
            ForecastDataChange.RamaType rm = ForecastDataChange.RamaType.Todos;
            ForecastDataChange.Mode op;
            decimal cant;

            // Discount increment and maximum for lines (l) and global (g); they are validated
            // below and passed unchanged to ForecastDataChange.
            double ldi = (double)_detailContent.txtDescLineaInc.Value;
            double ldm = (double)_detailContent.txtDescLineaMax.Value;
            double gdi = (double)_detailContent.txtDescGlobalInc.Value;
            double gdm = (double)_detailContent.txtDescGlobalMax.Value;
            
            DateTime st, en;
            bool excTarj;
            bool excCred;
            DateTime now;
            now = DateTime.Now.Date;
            // Empty pickers fall back to today minus 30 days and today. The end date goes through
            // LastHour, as RefreshCompare does with its end date.
            st = _detailContent.dtpApplyStart.SelectedDate.GetValueOrDefault(now.AddDays(-30));
            en = _detailContent.dtpApplyEnd.SelectedDate.GetValueOrDefault(now).LastHour();
            excTarj = _detailContent.chExcluirTarjeta.IsChecked.GetValueOrDefault(false);
            excCred = _detailContent.chExcluirCredito.IsChecked.GetValueOrDefault(false);

            if (_detailContent.rbtTodoLinea.IsChecked == true)
            {
                lt = ForecastDataChange.LineaType.Todos;
            }
            else if (_detailContent.rbtPeluqueria.IsChecked == true)
            {
                lt = ForecastDataChange.LineaType.Peluqueria;
            }
            else
            {
                lt = ForecastDataChange.LineaType.Estetica;
            }

            if (_detailContent.rbtTodoRama.IsChecked == true)
            {
                rm = ForecastDataChange.RamaType.Todos;
            }
            else if (_detailContent.rbtProductos.IsChecked == true)
            {
                rm = ForecastDataChange.RamaType.Productos;
            }
            else
            {
                rm = ForecastDataChange.RamaType.Servicios;
            }

            // In amount mode, text that does not parse becomes zero and is rejected like an
            // explicit zero. For example, "abc" gives 0, shows the amount warning and stops.
            if (_detailContent.rbApplyAmount.IsChecked.GetValueOrDefault(false))
            {
                op = ForecastDataChange.Mode.Amount;
                if (!Decimal.TryParse(_detailContent.txtCantidad.Text, out cant))
                {
                    cant = decimal.Zero;
                }
                if (cant == 0)
                {
                    MessageBoxPridaBex.Show(TextResources.PREVISION_Apply_Check_Amount,
                        "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }
            else
            {
                // In percent mode the value comes from the numeric control and only zero is
                // rejected; negative percentages pass.
                op = ForecastDataChange.Mode.Percent;
                cant = (decimal)_detailContent.txtPorcentaje.Value;
                if (cant == 0)
                {
                    MessageBoxPridaBex.Show(TextResources.PREVISION_Apply_Check_Percent,
                        "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // The increment may not exceed the maximum unless the maximum is 0. For example, 10/20
            // passes, 25/20 is rejected, and 25/0 passes.
            if (ldm != 0 && ldi > ldm)
            {
                MessageBoxPridaBex.Show(TextResources.PREVISION_Apply_Check_Discount_Linea, "Pridabex",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);         
                return;
            }
            if (gdm != 0 && gdi > gdm)
            {
                MessageBoxPridaBex.Show(TextResources.PREVISION_Apply_Check_Discount_Global, "Pridabex",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                
                return;
            }

            // The confirmation names `_current`, so this handler expects a record to be loaded.
            if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionModPrevision, _current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                          System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // The operation is kept in `_dataChange` so the revert button can undo this run.
                // Completed is subscribed before ApplyChangesToPrevision is called, so a
                // completion raised during that call still reaches OperationCompleted.
                _dataChange = new ForecastDataChange(_current.Nombre, st, en, op, cant, excTarj, excCred, lt, rm, ldi, ldm, gdi, gdm);
                _dataChange.Completed += OperationCompleted;
                _dataChange.ApplyChangesToPrevision();

                // The Loading dialog is given the operation it reports on.
                _loading = new Loading(_dataChange);
                _loading.CustomShowDialog();
            }
        }

        /// <summary>
        /// Last change applied to the current record in this session. OnSearchCurrentChanged resets
        /// it, so after a record switch btnRevert_Click reverts by name instead.
        /// </summary>
        private ForecastDataChange _dataChange;
        /// <summary>
        /// Runs all UI work through `_detailContent.Dispatch`, in the same way RefreshCompare hands
        /// its results back. Ignores senders that are not a ForecastDataChange.
        /// </summary>
        private void OperationCompleted(object sender, EventArgs e)
        {
            var operation = sender as ForecastDataChange;
            if (operation == null)
                return;
            _detailContent.Dispatch(() =>
            {
                if (_loading != null)
                {
                    _loading.Close();
                }

                // A cancelled run only closes the dialog and informs the user; the comparison
                // range stays as it was.
                if (operation.IsCanceled)
                {
                    MessageBoxPridaBex.Show(TextResources.InfoPrevisionCancelled, "Pridabex",
                                                System.Windows.Forms.MessageBoxButtons.OK,
                                                System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }

                // On success, the comparison shows exactly the range that was changed. The freeze
                // flag keeps the two picker assignments from running dtCompFecha_SelectionChanged,
                // and RefreshCompare then runs once with both dates set.
                _compCustomRange = true;
                _compFreezedtpEvents = true;
                _compReferenceDate = operation.StartDate;
                _detailContent.dtCompFechaInicio.SelectedDate = operation.StartDate;
                _detailContent.dtCompFechaFin.SelectedDate = operation.EndDate;
                _detailContent.tabCompAvanzado.IsSelected = true;
                _compFreezedtpEvents = false;
                RefreshCompare();

                // Amount mode reports Amount and other modes report TotalAmount; AmountChanged is
                // the second value in both cases.
                MessageBoxPridaBex.Show(operation.OperationMode == ForecastDataChange.Mode.Amount
                                            ? string.Format(TextResources.PREVISION_Apply_Ok, operation.Amount, operation.AmountChanged)
                                            : string.Format(TextResources.PREVISION_Apply_Ok, operation.TotalAmount, operation.AmountChanged),
                                        "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Information);
            });

        }

        /// <summary>
        /// Reverts through the instance kept from this session's apply when there is one, otherwise
        /// through the static RevertChanges by forecast name; either path returns the success flag
        /// shown to the user.
        /// </summary>
        private void btnRevert_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.PREVISION_Revert_Question, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                          System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                var val = false;

                if (_dataChange != null)
                {
                    val = _dataChange.RevertChanges();
                }
                else
                {
                    val = ForecastDataChange.RevertChanges(_current.Nombre);
                }
                
                MessageBoxPridaBex.Show(val ? TextResources.PREVISION_Revert_Ok : TextResources.PREVISION_Revert_Error, "Pridabex");
            }
        }

        /// <summary>
        /// Handles a user change to either comparison date. Changes made in code (while frozen) and
        /// cleared pickers are ignored. Otherwise the range becomes custom, the reference date
        /// moves to the changed date, and a start later than the end pushes the other picker one
        /// period of the current view away.
        /// </summary>
        private void dtCompFecha_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_compFreezedtpEvents)
                return;

            if (!((Telerik.Windows.Controls.RadDatePicker)sender).SelectedDate.HasValue)
                return;

            _compCustomRange = true;
            // Freezing stops the adjustment of the other picker below from running this handler
            // again.
            _compFreezedtpEvents = true;

            if (sender == _detailContent.dtCompFechaInicio)
            {
                _compReferenceDate = _detailContent.dtCompFechaInicio.SelectedDate.Value;
                if (_detailContent.dtCompFechaFin.SelectedDate.HasValue &&
                    _detailContent.dtCompFechaInicio.SelectedDate.Value > _detailContent.dtCompFechaFin.SelectedDate.Value)
                {
                    var inicio = _detailContent.dtCompFechaInicio.SelectedDate.Value;
                    // Example in Week view: start set to the 10th while end is the 5th moves end
                    // to the 17th.
                    switch (_compTypeView)
                    {
                        case TypeView.Day:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio;
                            break;
                        case TypeView.Week:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio.AddDays(7);
                            break;
                        case TypeView.Fortnight:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio.AddDays(15);
                            break;
                        case TypeView.Month:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio.AddMonths(1);
                            break;
                        case TypeView.Trimestre:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio.AddMonths(3);
                            break;
                        case TypeView.Year:
                            _detailContent.dtCompFechaFin.SelectedDate = inicio.AddYears(1);
                            break;
                    }
                }
            }
            else
            {
                // Mirror of the start case: the start moves back one period from the new end. For
                // example, in Month view an end of 15 Feb with a start of 1 Mar moves the start to
                // 15 Jan.
                _compReferenceDate = _detailContent.dtCompFechaFin.SelectedDate.Value;
                if (_detailContent.dtCompFechaInicio.SelectedDate.HasValue &&
                    _detailContent.dtCompFechaInicio.SelectedDate.Value > _detailContent.dtCompFechaFin.SelectedDate.Value)
                {
                    var fin = _detailContent.dtCompFechaFin.SelectedDate.Value;
                    switch (_compTypeView)
                    {
                        case TypeView.Day:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin;
                            break;
                        case TypeView.Week:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin.AddDays(-7);
                            break;
                        case TypeView.Fortnight:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin.AddDays(-15);
                            break;
                        case TypeView.Month:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin.AddMonths(-1);
                            break;
                        case TypeView.Trimestre:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin.AddMonths(-3);
                            break;
                        case TypeView.Year:
                            _detailContent.dtCompFechaInicio.SelectedDate = fin.AddYears(-1);
                            break;
                    }
                }
            }

            // Both dates are consistent again, so the comparison is fetched once for the final
            // range.
            _compFreezedtpEvents = false;
            RefreshCompare();
        }

        #endregion

        #region HasData

        /// <summary>
        /// The form counts as holding data whenever the name box has any text.
        /// </summary>
        protected override bool HasData
        {
            get
            {
                bool result = false;
                if (!string.IsNullOrEmpty(_detailContent.txtNombre.Text))
                    result = true;

                return result;
            }
        }
        #endregion

        #region SearchParams

        public override SearchParams SearchParams
        {
            get
            {
                // The first read sets a default creation-date filter of 30 days ago.
                if (_params == null)
                {
                    _params = new PrevisionSearchParams();
                    _params.FechaCreacion = DateTime.Now.Date.AddDays(-30);
                }
                return _params;
            }
        }

        #endregion

        #region RefreshCurrentAsync

        /// <summary>
        /// Always true; this controller supplies the OnSearchCurrentChangedAsync and
        /// OnRefreshCurrentAsync pair for that path.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get { return true; }
        }

        #region OnActivate

        /// <summary>
        /// Comportamiento a la hora de abrir el diálogo
        /// </summary>
        /// <param name="data"></param>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            // After base activation, the screen always starts in view state.
            base.OnActivate(data);
            ChangeState(EditBaseControllerState.View);
        }

        #endregion

        #region GetParamsUpdate

        /// <summary>
        /// Datos necesarios para actualización de una ficha de previsión .
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="tableKeyName"></param>
        /// <param name="tableKeyValue"></param>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "prevision";
            tableKeyName = "previsionid";
            tableKeyValue = 1;
        }
        #endregion

        #region OnInitInsert

        protected override void OnInitInsert()
        {
            // New forecast starts as an unsaved draft with default payment flags and discount;
            // nothing is written until DoInsert creates it by name.
            _current = new PrevisionRow()
            {
                Nombre = string.Empty,
                Descripcion = string.Empty,
                Estado = "Borrador",
                PagoTarjeta = true,
                PagoCredito = false,
                CantidadDescuento = 10,
                FechaCreacion = DateTime.Now,
                UltimaModificacion = DateTime.Now,
            };
            // Because the draft's Estado is "Borrador", RefreshCurrent leaves the configure and
            // compare tabs disabled.
            RefreshCurrent();
            // The general tab is focused before the name box so the user starts by typing the
            // name.
            _detailContent.tbiGeneral.Focus();
            _detailContent.txtNombre.Focus();
        }

        #endregion

        #region OnInitDelete

        /// <summary>
        /// Deletes the forecast by name after confirmation. A refusal or a failed delete leaves
        /// `_current` and the screen unchanged.
        /// </summary>
        protected override void OnInitDelete()
        {
            if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionDeletePrevision, _current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo,
                          System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                return;

            if (!ForecastFileManager.DeletePrevision(_current.Nombre))
            {
                MessageBoxPridaBex.Show(TextResources.ErrorDeleteForecast, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                              System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // Cleared before base.OnInitDelete, so the deleted record is no longer current while
            // the base finishes the delete.
            _current = null;
            _detailContent.tbiGeneral.Focus();
            base.OnInitDelete();
        }

        #endregion

        #region DoInsert

        /// <summary>
        /// Creates the forecast under the typed name. False from CreatePrevision is treated as a
        /// duplicate name: the user is warned, the list is re-searched and the name box is marked
        /// invalid. An InvalidOperationException gives a generic error. Both failure paths return
        /// false.
        /// </summary>
        protected override bool DoInsert()
        {
            bool result;

            try
            {
                result = ForecastFileManager.CreatePrevision(_detailContent.txtNombre.Text);

                if (!result)
                {
                    BindingExpression expr = null;
                    MessageBoxPridaBex.Show(String.Format(TextResources.ErrorNombrePrevision, _detailContent.txtNombre.Text), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Warning);
                    Search();
                    // MarkInvalid attaches the error to the Text binding, so the name box shows
                    // the duplicate-name message until its value is validated again.
                    expr = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(expr, new ValidationError(new ExceptionValidationRule(), expr, null, new Exception("No se permite duplicar Previsiones con el mismo nombre")));
                    return false;
                }

                // On success the screen is refreshed from `_current`.
                RefreshCurrent();
                return result;
            }
            catch (InvalidOperationException)
            {
                MessageBoxPridaBex.Show("No se ha podido crear la previsión", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }

        #endregion

        #region InitDataControls

        protected override void InitDataControls()
        {
            // Only these two controls are registered; DoUpdate has a dedicated branch for each of
            // them.
            RegisterDataControl(_detailContent.txtNombre);
            RegisterDataControl(_detailContent.txtDescripcion);
        }

        #endregion

        #region OnLocalizarRecord

        /// <summary>
        /// Re-selects the current record in a fresh result list by matching its name. Returns null
        /// when there is no record, when the list is not a List&lt;PrevisionSearchResult&gt;, or
        /// when no name matches.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (_current == null)
                return null;

            var previsionesSearchResults = (view as List<PrevisionSearchResult>);
            return previsionesSearchResults != null ? previsionesSearchResults.FirstOrDefault(item => item.Nombre == _current.Nombre) : null;
        }

        #endregion

        #region DoUpdate

        /// <summary>
        /// Saves one edited control. The name is renamed in storage from the name captured on focus
        /// to the bound new name. The description is written as the DESCRIPTION parameter of the
        /// forecast named in the box. Any other control goes to the base.
        /// </summary>
        protected override bool DoUpdate(Control control)
        {
            if (control == _detailContent.txtNombre)
            {
                // An empty name is not saved; the box gets the last loaded name back and true is
                // returned, so the edit counts as handled.
                if (_detailContent.txtNombre.Text.Length < 1)
                {
                    MessageBoxPridaBex.Show(TextResources.PrevisionNombreLength, "Pridabex",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                    _detailContent.txtNombre.Text = _previsionName;
                    return true;
                }
                ForecastFileManager.RenamePrevision(_oldPrevisionName, _current.Nombre);
                return true;
            }
            else if (control == _detailContent.txtDescripcion)
            {
                // The description is keyed by the name box text, so it is stored against the name
                // currently shown.
                ForecastFileManager.UpdateForecastParam(_detailContent.txtNombre.Text, "DESCRIPTION", _current.Descripcion);
                return true;
            }

            return base.DoUpdate(control);
        }

        #endregion
        #region ValidateCurrent

        protected override bool ValidateCurrent(bool notificar)
        {
            // The record must have a name of its own or a previously loaded one; because of the
            // short-circuit, the base validation runs only when this check passes.
            return ((!string.IsNullOrEmpty(_current.Nombre) || !string.IsNullOrEmpty(_previsionName))
                && base.ValidateCurrent(notificar));
        }

        #endregion

        #region OnExecSearch

        protected override IList OnExecSearch()
        {
            // Filters by the three search parameters and projects each row into
            // PrevisionSearchResult; ToList yields the List<PrevisionSearchResult> that
            // OnLocalizarRegistro expects.
            var ret = ForecastFileManager.GetPrevisionesList(_params.Nombre, _params.Estado, _params.FechaCreacion);
            
            return ret.Select(pr => new PrevisionSearchResult
            {
                PrevisionID = pr.PrevisionID,
                Nombre = pr.Nombre,
                Descripcion = pr.Descripcion,
                Estado = pr.Estado,
                PagoTarjeta = pr.PagoTarjeta,
                PagoCredito = pr.PagoCredito,
                CantidadDescuento = pr.CantidadDescuento,
                FechaCreacion = pr.FechaCreacion,
                UltimaModificacion = pr.UltimaModificacion
            }).ToList();
        }

        #endregion

        #region OnSearchCurrentChanged

        /// <summary>
        /// A null selection is ignored. Otherwise the pending change is dropped and the full record
        /// is loaded again by name; an empty name leaves no current record.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            if (current == null)
                return;

            PrevisionSearchResult previsionSearchResult = current as PrevisionSearchResult;
            // Reset here so a revert after switching records goes through the by-name path rather
            // than another record's change.
            _dataChange = null;
            if (!string.IsNullOrEmpty(previsionSearchResult.Nombre))
            {
                _current = ForecastFileManager.GetPrevision(previsionSearchResult.Nombre);
            }
            else
            {
                _current = null;
            }

            RefreshCurrent();
        }

        #endregion

        #region OnSearchCurrentChangedAsync

        /// <summary>
        /// Loads the forecast lines for the asynchronous refresh. The name comes from `_current`,
        /// not from the passed result, so `_current` must already hold the selected record. A null
        /// selection returns dataResult as null, which OnRefreshCurrentAsync ignores.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;

            if (current == null)
                return;

            var result = new PrevisionDataAsync();
            _previsionName = _current.Nombre;

            result.LstPrevisionLinea = ForecastFileManager.GetPrevisionesLineaList(_previsionName);          
                dataResult = result;
            
        }

        #endregion

        #region OnRefreshCurrentAsync

        /// <summary>
        /// Binds the loaded lines. When there are any, the comparison is set to their span, capped
        /// to the last 30 days, in Month view with the reference on the latest end date. For
        /// example, lines from 1 Jan to 31 Mar span 89 days, so the range becomes 1 Mar to 31 Mar.
        /// </summary>
        protected override void OnRefreshCurrentAsync(object data)
        {
            var result = data as PrevisionDataAsync;

            if (result == null)
                return;
      
            _detailContent.lstDatos.ItemsSource = result.LstPrevisionLinea;
            if (result.LstPrevisionLinea.Count > 0)
            {
                DateTime min = result.LstPrevisionLinea.Min(f => f.StartDate);
                DateTime max = result.LstPrevisionLinea.Max(f => f.EndDate);
                if (max.Subtract(min).TotalDays > 30)
                {
                    min = max.AddDays(-30);
                }
                _compTypeView = TypeView.Month;
                _compReferenceDate = max;
                // SetCompDates also starts RefreshCompare for this range.
                SetCompDates(min, max);

                // Tabs follow whether lines exist, whatever the record's Estado.
                _detailContent.tbiConfigurar.IsEnabled = true;
                _detailContent.tbiComparador.IsEnabled = true;
            }
            else
            {
                _detailContent.tbiConfigurar.IsEnabled = false;
                _detailContent.tbiComparador.IsEnabled = false;
            }
        }
        #endregion


        #endregion


        #region Compare

        /// <summary>
        /// Anchor date that every period range is built around; the period commands and Prev/Next
        /// move it.
        /// </summary>
        private DateTime _compReferenceDate;
        /// <summary>
        /// True when the range came from a picker edit or an apply result instead of a period
        /// command; it makes the current view's command executable again so the user can snap back
        /// to a whole period.
        /// </summary>
        private bool _compCustomRange;
        /// <summary>
        /// Set while code writes to the date pickers, so dtCompFecha_SelectionChanged ignores those
        /// changes.
        /// </summary>
        private bool _compFreezedtpEvents;
        /// <summary>
        /// Identifies the latest comparison request, so only its results are shown.
        /// </summary>
        private int _compRequestId;

        /// <summary>
        /// One comparison row: a label, the actual value (Original), the forecast value
        /// (Prevision), and derived difference, relative change and formatted texts chosen by the
        /// values' runtime type.
        /// </summary>
        public class PrevCompareItem
        {
            public string Nombre { get; set; }
            public object Original { get; set; }
            public string OriginalFormatted
            {
                get
                {
                    return ToFormatted(Original);
                }
            }
            public object Prevision { get; set; }
            public string PrevisionFormatted
            {
                get
                {

                    return ToFormatted(Prevision);
                }
            }
            public string DiferenciaFormatted
            {
                get { return ToFormatted(Diferencia); }
            }
            /// <summary>
            /// Relative change as a fraction, (p − o) / o; for example o = 200 and p = 250 give
            /// 0.25. A zero original gives 0. Null values, mismatched types or unsupported types
            /// give NaN.
            /// </summary>
            public double PorcCambio
            {
                get
                {
                    if (Original == null || Prevision == null)
                        return double.NaN;

                    if (Original is decimal && Prevision is decimal)
                    {
                        decimal o = (decimal)Original;
                        decimal p = (decimal)Prevision;
                        return o == 0 ? 0 : (double)((p - o) / o);
                    }
                    else if (Original is double && Prevision is double)
                    {
                        double o = (double)Original;
                        double p = (double)Prevision;
                        return o == 0 ? 0 : (p - o) / o;
                    }
                    else if (Original is int && Prevision is int)
                    {
                        int o = (int)Original;
                        int p = (int)Prevision;
                        return o == 0 ? 0 : (double)(p - o) / o;
                    }
                    else if (Original is float && Prevision is float)
                    {
                        float o = (float)Original;
                        float p = (float)Prevision;
                        return o == 0 ? 0 : (p - o) / o;
                    }
                    else
                    {
                        return double.NaN;
                    }
                }
            }
            /// <summary>
            /// Forecast minus actual, boxed as the same numeric type, so decimals stay currency
            /// when formatted; for example 250 − 200 gives 50. Null when either side is null or the
            /// runtime types differ.
            /// </summary>
            public object Diferencia
            {
                get
                {
                    if (Original == null || Prevision == null)
                        return null;
                    if (Original.GetType() != Prevision.GetType())
                        return null;

                    if (Original is decimal && Prevision is decimal)
                    {
                        return (decimal)Prevision - (decimal)Original;
                    }
                    else if (Original is double && Prevision is double)
                    {
                        return (double)Prevision - (double)Original;
                    }
                    else if (Original is int && Prevision is int)
                    {
                        return (int)Prevision - (int)Original;
                    }
                    else if (Original is float && Prevision is float)
                    {
                        return (float)Prevision - (float)Original;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Formatting is picked by runtime type: decimal as currency, double as a percentage
            /// with two decimals (0.35 shows as 35.00 with the culture's percent sign), int as
            /// plain digits, float with two decimals, anything else by ToString; null becomes empty
            /// text.
            /// </summary>
            private string ToFormatted(object value)
            {
                if (value == null)
                    return string.Empty;
                if (value is decimal)
                    return ((decimal)value).ToString("C");
                if (value is double)
                    return string.Format("{0:P2}", value);
                if (value is int)
                    return ((int)value).ToString();
                if (value is float)
                    return string.Format("{0:0.00}", value);
                return value.ToString();
            }
        }

        /// <summary>
        /// Period sizes for the comparison range; each value has a command, a Prev/Next step and a
        /// rule in the picker handler.
        /// </summary>
        enum TypeView
        {
            Day,
            Week,
            Fortnight,
            Month,
            Trimestre,
            Year
        }
        /// <summary>
        /// Starts at Day, the first member, until OnRefreshCurrentAsync or a period command sets
        /// it.
        /// </summary>
        TypeView _compTypeView;

        /// <summary>
        /// Clears the grid and claims a new request id before anything else, so earlier requests
        /// lose even when there is no record. The dates are read on the calling thread, and the
        /// forecast and actual figures are fetched on the thread pool. Results are handed back
        /// through Dispatch and bound only if no newer request, including one from RefreshCurrent,
        /// has started.
        /// </summary>
        public void RefreshCompare()
        {
            _detailContent.lstDataCompare.ItemsSource = null;
            var requestId = ++_compRequestId;

            if (Current == null)
                return;

            // A missing start falls back to 30 days ago; only the date part is kept, while the end
            // goes through LastHour.
            var dtInicial = (_detailContent.dtCompFechaInicio.SelectedDate ?? DateTime.Now.Date.AddDays(-30)).Date;
            var dtFinal =
                (_detailContent.dtCompFechaFin.SelectedDate ?? DateTime.Now.Date)
                    .LastHour();

            // Current is passed as the work item's state, so the worker uses the record that was
            // current when it was queued.
            ThreadPool.QueueUserWorkItem(c =>
            {
                try
                {
                    var prevision = ForecastReport.GetCajaInfo(((PrevisionRow)c).Nombre, new CajaRowKey() { CajaID = 1 },
     dtInicial, dtFinal);
                    // Both sides use the same key and dates, so each row compares forecast and
                    // actual over the same period.
                    var original = Service.Venta.GetCajaInfo(new CajaRowKey() { CajaID = 1 }, dtInicial, dtFinal);
                    List<PrevCompareItem> items = new List<PrevCompareItem>();
                    items.Add(new PrevCompareItem() { Nombre = TextResources.TotalVentas, Original = original.TotalVentas, Prevision = prevision.TotalVentas });
                    // Rows prefixed with spaces are the breakdown of the total above them.
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.Efectivo, Original = original.TotalEfectivo, Prevision = prevision.TotalEfectivo });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.Tarjeta, Original = original.TotalTarjeta, Prevision = prevision.TotalTarjeta });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.ACredito, Original = original.TotalSaldos, Prevision = prevision.TotalSaldos });
                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasProductos, Original = original.TotalProductos, Prevision = prevision.TotalProductos });
                    // Ratio rows are cast to double so PrevCompareItem formats them as percentages
                    // and does its arithmetic in the double branch.
                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasProductosPorcentaje, Original = (double)original.TotalProductosPorcentaje, Prevision = (double)prevision.TotalProductosPorcentaje });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasProductosPeluqueria, Original = original.TotalProductosPeluqueria, Prevision = prevision.TotalProductosPeluqueria });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasProductosEstetica, Original = original.TotalProductosEstetica, Prevision = prevision.TotalProductosEstetica });

                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasServicios, Original = original.TotalServicios, Prevision = prevision.TotalServicios });
                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasServiciosPorcentaje, Original = (double)original.TotalServiciosPorcentaje, Prevision = (double)prevision.TotalServiciosPorcentaje });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasServiciosPeluqueria, Original = original.TotalServiciosPeluqueria, Prevision = prevision.TotalServiciosPeluqueria });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasServiciosEstetica, Original = original.TotalServiciosEstetica, Prevision = prevision.TotalServiciosEstetica });

                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasBonos, Original = original.TotalBonos, Prevision = prevision.TotalBonos });
                    items.Add(new PrevCompareItem() { Nombre = TextResources.VentasBonosPorcentaje, Original = (double)original.TotalBonosPorcentaje, Prevision = (double)prevision.TotalBonosPorcentaje });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasBonosPeluqueria, Original = original.TotalBonosPeluqueria, Prevision = prevision.TotalBonosPeluqueria });
                    items.Add(new PrevCompareItem() { Nombre = "     " + TextResources.VentasBonosEstetica, Original = original.TotalBonosEstetica, Prevision = prevision.TotalBonosEstetica });

                    _detailContent.lstDataCompare.Dispatch(() =>
                    {
                        // A stale result is discarded silently, which keeps fast navigation from
                        // showing an older range's figures.
                        if (requestId == _compRequestId)
                            _detailContent.lstDataCompare.ItemsSource = items;
                    });
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and the grid stays cleared.
                    Log.Fatal(ex, "RefreshCompare");
                }
            }, Current);
        }

        /// <summary>
        /// A period command is disabled only while that view is already showing a standard range.
        /// After a custom range, the same command is enabled again to snap back to the period
        /// around the reference date.
        /// </summary>
        private void CompDayCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Day || _compCustomRange;
        }
        /// <summary>
        /// Switches to the chosen period: clears the custom flag, relabels the previous/next
        /// buttons for that period, and shows the period containing the reference date. The other
        /// five period commands follow the same pattern.
        /// </summary>
        private void CompDayCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Day;

            _detailContent.btnCompPrev.Text = TextResources.DiaAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.DiaAnt;
            _detailContent.btnCompNext.Text = TextResources.DiaSig;
            _detailContent.btnCompNext.ToolTip = TextResources.DiaSig;

            SetCompDates(_compReferenceDate, _compReferenceDate);
        }
        private void CompWeekCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Week || _compCustomRange;
        }
        private void CompWeekCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Week;

            _detailContent.btnCompPrev.Text = TextResources.SemAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.SemAnt;
            _detailContent.btnCompNext.Text = TextResources.SemSig;
            _detailContent.btnCompNext.ToolTip = TextResources.SemSig;

            // The week range comes from the FirstDayOfWeek and LastDayOfWeek extensions applied to
            // the reference date.
            SetCompDates(_compReferenceDate.FirstDayOfWeek(), _compReferenceDate.LastDayOfWeek());
        }
        private void CompFortnightCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Fortnight || _compCustomRange;
        }
        private void CompFortnightCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Fortnight;

            _detailContent.btnCompPrev.Text = TextResources.QuinAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.QuinAnt;
            _detailContent.btnCompNext.Text = TextResources.QuinSig;
            _detailContent.btnCompNext.ToolTip = TextResources.QuinSig;

            SetCompDates(_compReferenceDate.FirstDayOfFortnight(), _compReferenceDate.LastDayOfFortnight());
        }
        private void CompMonthCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Month || _compCustomRange;
        }
        private void CompMonthCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Month;

            _detailContent.btnCompPrev.Text = TextResources.MesAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.MesAnt;
            _detailContent.btnCompNext.Text = TextResources.MesSig;
            _detailContent.btnCompNext.ToolTip = TextResources.MesSig;

            SetCompDates(_compReferenceDate.FirstDayOfMonth(), _compReferenceDate.LastDayOfMonth());
        }
        private void CompTrimestreCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Trimestre || _compCustomRange;
        }
        private void CompTrimestreCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Trimestre;

            _detailContent.btnCompPrev.Text = TextResources.TriAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.TriAnt;
            _detailContent.btnCompNext.Text = TextResources.TriSig;
            _detailContent.btnCompNext.ToolTip = TextResources.TriSig;

            // The quarter is derived from the reference month, and its bounds come from
            // DateUtilities for that year.
            var q = DateUtilities.GetQuarter(_compReferenceDate.Month);
            SetCompDates(DateUtilities.GetStartOfQuarter(_compReferenceDate.Year, q), DateUtilities.GetEndOfQuarter(_compReferenceDate.Year, q));
        }
        private void CompYearCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _compTypeView != TypeView.Year || _compCustomRange;
        }
        private void CompYearCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _compCustomRange = false;
            _compTypeView = TypeView.Year;

            _detailContent.btnCompPrev.Text = TextResources.AñoAnt;
            _detailContent.btnCompPrev.ToolTip = TextResources.AñoAnt;
            _detailContent.btnCompNext.Text = TextResources.AñoSig;
            _detailContent.btnCompNext.ToolTip = TextResources.AñoSig;

            SetCompDates(_compReferenceDate.FirstDayOfYear(), _compReferenceDate.LastDayOfYear());
        }

        private void CompPrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stepping back is always allowed; there is no lower bound on the reference date.
            e.CanExecute = true;
        }
        /// <summary>
        /// Moves the reference date back one period and rebuilds the range from it; the
        /// custom-range flag is left unchanged.
        /// </summary>
        private void CompPrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_compTypeView)
            {
                case TypeView.Day:
                    _compReferenceDate = _compReferenceDate.AddDays(-1);
                    SetCompDates(_compReferenceDate, _compReferenceDate);
                    break;
                case TypeView.Week:
                    _compReferenceDate = _compReferenceDate.AddDays(-7);
                    SetCompDates(_compReferenceDate.FirstDayOfWeek(), _compReferenceDate.LastDayOfWeek());
                    break;
                case TypeView.Fortnight:
                    // A fortnight steps to the day just outside the current one, and the period is
                    // then rebuilt from FirstDayOfFortnight/LastDayOfFortnight of the new reference.
                    _compReferenceDate = _compReferenceDate.FirstDayOfFortnight().AddDays(-1);
                    SetCompDates(_compReferenceDate.FirstDayOfFortnight(), _compReferenceDate.LastDayOfFortnight());
                    break;
                case TypeView.Month:
                    // AddMonths clamps the day, so 31 Mar moves to the last day of February.
                    _compReferenceDate = _compReferenceDate.AddMonths(-1);
                    SetCompDates(_compReferenceDate.FirstDayOfMonth(), _compReferenceDate.LastDayOfMonth());
                    break;
                case TypeView.Trimestre:
                    // The quarter is recomputed from the shifted reference date instead of being
                    // decremented directly.
                    _compReferenceDate = _compReferenceDate.AddMonths(-3);
                    {
                        var q = DateUtilities.GetQuarter(_compReferenceDate.Month);
                        SetCompDates(DateUtilities.GetStartOfQuarter(_compReferenceDate.Year, q), DateUtilities.GetEndOfQuarter(_compReferenceDate.Year, q));
                    }
                    break;
                case TypeView.Year:
                    _compReferenceDate = _compReferenceDate.AddYears(-1);
                    SetCompDates(_compReferenceDate.FirstDayOfYear(), _compReferenceDate.LastDayOfYear());
                    break;
            }
        }
        /// <summary>
        /// Next is enabled only while the period around the reference date ends before today, so
        /// the user cannot step into a period that has not finished.
        /// </summary>
        private void CompNextCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (_compTypeView)
            {
                case TypeView.Day:
                    e.CanExecute = _compReferenceDate.Date < DateTime.Today;
                    break;
                case TypeView.Week:
                    e.CanExecute = _compReferenceDate.LastDayOfWeek() < DateTime.Today;
                    break;
                case TypeView.Fortnight:
                    e.CanExecute = _compReferenceDate.LastDayOfFortnight() < DateTime.Today;
                    break;
                case TypeView.Month:
                    e.CanExecute = _compReferenceDate.LastDayOfMonth() < DateTime.Today;
                    break;
                case TypeView.Trimestre:
                    e.CanExecute = _compReferenceDate.LastDayOfTrimestre() < DateTime.Today;
                    break;
                case TypeView.Year:
                    e.CanExecute = _compReferenceDate.LastDayOfYear() < DateTime.Today;
                    break;
            }
        }
        /// <summary>
        /// Advances the reference date one period and passes it through NotAfterToday before
        /// rebuilding the range; Fortnight steps to the day after the current fortnight, mirroring
        /// Prev.
        /// </summary>
        private void CompNextCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_compTypeView)
            {
                case TypeView.Day:
                    _compReferenceDate = _compReferenceDate.AddDays(1).NotAfterToday();
                    SetCompDates(_compReferenceDate, _compReferenceDate);
                    break;
                case TypeView.Week:
                    _compReferenceDate = _compReferenceDate.AddDays(7).NotAfterToday();
                    SetCompDates(_compReferenceDate.FirstDayOfWeek(), _compReferenceDate.LastDayOfWeek());
                    break;
                case TypeView.Fortnight:
                    _compReferenceDate = _compReferenceDate.LastDayOfFortnight().AddDays(1).NotAfterToday();
                    SetCompDates(_compReferenceDate.FirstDayOfFortnight(), _compReferenceDate.LastDayOfFortnight());
                    break;
                case TypeView.Month:
                    _compReferenceDate = _compReferenceDate.AddMonths(1).NotAfterToday();
                    SetCompDates(_compReferenceDate.FirstDayOfMonth(), _compReferenceDate.LastDayOfMonth());
                    break;
                case TypeView.Trimestre:
                    _compReferenceDate = _compReferenceDate.AddMonths(3).NotAfterToday();
                    {
                        var q = DateUtilities.GetQuarter(_compReferenceDate.Month);
                        SetCompDates(DateUtilities.GetStartOfQuarter(_compReferenceDate.Year, q), DateUtilities.GetEndOfQuarter(_compReferenceDate.Year, q));
                    }
                    break;
                case TypeView.Year:
                    _compReferenceDate = _compReferenceDate.AddYears(1).NotAfterToday();
                    SetCompDates(_compReferenceDate.FirstDayOfYear(), _compReferenceDate.LastDayOfYear());
                    break;
            }
        }

        /// <summary>
        /// Writes both pickers with their events suppressed. Without the freeze, each assignment
        /// would run dtCompFecha_SelectionChanged, set the custom flag, possibly move the other
        /// picker and start extra refreshes. RefreshCompare then runs once for the final range.
        /// </summary>
        private void SetCompDates(DateTime start, DateTime end)
        {
            _compFreezedtpEvents = true;
            _detailContent.dtCompFechaInicio.SelectedDate = start;
            _detailContent.dtCompFechaFin.SelectedDate = end;
            _compFreezedtpEvents = false;
            RefreshCompare();
        }

        #endregion


        #region IsDeleteAllowed

        /// <summary>
        /// Indica si se pueda borrar un registro
        /// </summary>
        public override bool IsDeleteAllowed
        {
            // Adds the need for a current record to the base rule.
            get
            {
                return base.IsDeleteAllowed && _current != null;
            }
        }
        #endregion
        #region Command Handlers


        #region AddContenido

        /// <summary>
        /// Opens the configuration dialog for the current forecast and searches again unless the
        /// dialog returns false; a null result counts as true.
        /// </summary>
        private void AddContenidoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (new ConfigurarPrevision(_current.Nombre).CustomShowDialog() ?? true)
                Search();

        }

        private void AddContenidoCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both this command and Exportar need a current record, because their handlers read
            // `_current.Nombre`.
            e.CanExecute = _current != null;
        }

        #endregion

        #region VerInforme

        /// <summary>
        /// Defaults to the last 30 days; when lines are bound, the report covers their full span,
        /// from the earliest start to the latest end, with no 30-day cap.
        /// </summary>
        private void VerInformeCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            var start = DateTime.Now.AddDays(-30);
            var end = DateTime.Now;
            var list = _detailContent.lstDatos.ItemsSource as List<ForecastCopyDataRow>;
            if (list != null)
            {
                start = list.Min(f => f.StartDate);
                end = list.Max(f => f.EndDate);
            }
            new PrevisionInforme(start, end, _current).CustomShowDialog();
        }

        private void VerInformeCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requiring at least one line also keeps the Min and Max in the handler on a non-empty
            // list.
            var list = _detailContent.lstDatos.ItemsSource as List<ForecastCopyDataRow>;
            e.CanExecute = list != null && list.Count > 0;
        }

        #endregion

        #region Importar

        private void ImportarCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The file dialog defaults to the sdf extension, and its filter comes from the
            // localized resources.
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = TextResources.PREVISION_Import_Filter,
                DefaultExt = "sdf"
            };

            // Cancelling the dialog does nothing; a successful import re-runs the search so the
            // new forecast is listed, and a failed one shows a warning.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ForecastFileManager.Import(dialog.FileName))
                {
                    Search();
                }
                else
                {
                    MessageBoxPridaBex.Show(TextResources.PREVISION_Import_Error, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);

                }
            }
        }

        private void ImportarCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Import depends only on the license check, not on a current record.
            e.CanExecute = Service.Licensing.IsValid();
        }
        #endregion

        #region Exportar

        private void ExportarCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Exports the current forecast by name into the chosen folder and reports success or
            // failure; cancelling does nothing.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ForecastFileManager.Export(_current.Nombre, dialog.SelectedPath))
                {
                    MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    MessageBoxPridaBex.Show(TextResources.PREVISION_Export_Error, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);

                }
            }
        }

        private void ExportarCanExcecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export needs both a current record and a valid license.
            e.CanExecute = _current != null && Service.Licensing.IsValid();
        }
        #endregion


        #endregion
    }
}
