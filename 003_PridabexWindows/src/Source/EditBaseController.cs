/*
 * Drives a search-and-edit form: a result list filled by background searches sits above a detail
 * panel whose bound controls write each changed field straight back through a single-column
 * update, while a small state machine (Search, View, Edit, Add) decides what each event does.
 * Derived controllers supply the detail panel, search parameters, search query, insert and table
 * key. This class wires the registered controls' binding events, swaps the list's collection view
 * on each search and keeps the detail in step with the view's current item. Content must be built,
 * as OnInit does, before entering Add or showing a search result, because both touch _content, and
 * searches are numbered so only the latest one is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Windows.DateControls;
using Pridabex.Windows;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Data;
using Telerik.Windows.Controls;
using Pridabex.Biz;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Source
{
    internal class EditBaseController : BaseController
    {
        /// <summary>
        /// Current mode, written only through ChangeState so every real change raises StateChanged;
        /// most handlers read it to decide whether an event inserts, updates or does nothing.
        /// </summary>
        private EditBaseControllerState _state;
        /// <summary>
        /// Default view over the latest shown search result; replaced on every shown search, with
        /// its current-item handlers moved from the old view to the new one.
        /// </summary>
        private CollectionView _currentData;
        /// <summary>
        /// True while the result list has the space and the detail panel is pushed above and
        /// disabled; flipped only at the end of SwitchSearchZone.
        /// </summary>
        private bool _searchExpanded;
        /// <summary>
        /// Built once, on the first read of Content.
        /// </summary>
        private FormBase _content;
        /// <summary>
        /// One-shot 300 ms timer: its Elapsed handler disables it before searching, so each start
        /// yields a single Search.
        /// </summary>
        private readonly System.Timers.Timer _timerMain;
        private ToolCommandsEditBase _toolCommands = null;
        /// <summary>
        /// Search generation counter; each Search takes the incremented value, and a finished
        /// background search is shown only if no newer one started meanwhile.
        /// </summary>
        private int _searchlocker = 0;
        /// <summary>
        /// When set, the detail panel is enabled on insert, and on collapsing the search zone only
        /// if the last result has rows or a record is being added.
        /// </summary>
        public bool Classic
        {
            get ;
            set ;
        }

        /// <summary>
        /// Every registered data control in registration order; the first gets focus when an insert
        /// starts, and the base ValidateCurrent and HasData scan this list.
        /// </summary>
        protected List<Control> m_controlesEdicion = new List<Control>();
        /// <summary>
        /// Registered TextBoxes only, mapped to whether a binding has pushed a value into them
        /// since the current item last changed; ControlDatoChanged switches to Edit only for a
        /// flagged box.
        /// </summary>
        private readonly Dictionary<Control, bool> _traceEditControls = new Dictionary<Control, bool>();

        public EditBaseController()
        {
            _timerMain = new System.Timers.Timer(300); 
            _timerMain.Elapsed += timerMain_Elapsed; 
        }

        /// <summary>
        /// Setting State goes through ChangeState, so assigning the current value raises no event.
        /// </summary>
        public EditBaseControllerState State
        {
            get { return _state; }
            set { ChangeState(value); }
        }

        /// <summary>
        /// Created on first read through the OnCreateToolCommands hook and cached; code that
        /// refreshes command availability skips it while it has not been created yet.
        /// </summary>
        public ToolCommandsEditBase ToolCommands
        {
            get
            {
                if (_toolCommands == null)
                { _toolCommands = this.OnCreateToolCommands(); }
                return _toolCommands;
            }
        }


        public virtual EditBaseControllerState InitialState
        {
            get { return EditBaseControllerState.Search; }
        }

        public virtual bool AllowNew
        {
            get { return true; }
        }
        public virtual bool AllowDelete
        {
            get { return true; }
        }

        public virtual bool AllowPrint
        {
            get { return true; }
        }
        
        /// <summary>
        /// Delete is allowed while searching, viewing or editing an existing row, but not while a
        /// new record is being added or in any other state.
        /// </summary>
        public virtual bool IsDeleteAllowed
        {
            get
            {
                switch (State)
                {
                    case EditBaseControllerState.Search:
                    case EditBaseControllerState.View:
                    case EditBaseControllerState.Edit:
                        return true;
                    case EditBaseControllerState.Add:
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Derived controllers must return a non-null object here: InicializaDataGrid binds it to
        /// the search group and subscribes to its SearchPropertyChanged event, which fails on null.
        /// </summary>
        public virtual SearchParams SearchParams
        {
            get { return null; }
        }

        /// <summary>
        /// Builds the form on first read; the detail panel is placed in grdMain before the list
        /// view, tool strip and data controls are set up, because those steps look up their
        /// resources starting from DetailContent.
        /// </summary>
        public override System.Windows.Controls.Control Content
        {
            get
            {
                if (_content == null)
                {
                    _content = new FormBase();
                    _content.grdMain.Children.Add(DetailContent);
                    InicializaDataGrid();
                    InicializaToolStrip();
                    InitDataControls();
                }
                return _content;
            }
        }

        /// <summary>
        /// The derived detail panel; its Height and Width size the layout and its resources supply
        /// the result columns, search panel and tool buttons, so the base null cannot be used.
        /// </summary>
        protected virtual System.Windows.Controls.Control DetailContent
        {
            get { return null; }
        }
        public event EditBaseControllerStateChangedHandler StateChanged;

        /// <summary>
        /// Closes any pending work with EndEdit first; only if that succeeds does it switch to Add,
        /// collapse the search zone to reveal the detail, focus the first registered control and
        /// refresh command availability. The method returns true in either case.
        /// </summary>
        public bool InitInsert()
        {
            if (EndEdit())
            {
                ChangeState(EditBaseControllerState.Add);
                if (_searchExpanded)
                {
                    SwitchSearchZone();
                }
                if (Classic)
                {
                    this._content.grdMain.IsEnabled = true;
                }
                if (m_controlesEdicion.Count > 0)
                {
                    m_controlesEdicion[0].Focus();
                }
                if (_toolCommands != null)
                { _toolCommands.RaiseCanExecutedChanged(); }

                OnInitInsert();
            }
            return true;
        }

        /// <summary>
        /// Switches to View before calling the hook, so OnInitDelete runs with View as the current
        /// state.
        /// </summary>
        public void InitDelete()
        {
            ChangeState(EditBaseControllerState.View);
            OnInitDelete();
        }

        /// <summary>
        /// Same pattern for printing: View first, then OnInitPrint, which prints and reloads the
        /// list.
        /// </summary>
        public void InitPrint()
        {
            ChangeState(EditBaseControllerState.View);
            OnInitPrint();
        }
        
        /// <summary>
        /// Hides the result list to reveal the detail panel; does nothing when the search zone is
        /// already collapsed.
        /// </summary>
        public void Expand()
        {
           if (_searchExpanded)
           {
               SwitchSearchZone();
           }
        }

        /// <summary>
        /// Runs OnExecSearch and OnLocalizarRegistro on a pool thread and hands their result to the
        /// UI dispatcher at DataBind priority. Example: searches numbered 3 and then 4 are started;
        /// if 3 finishes last, its locker 3 differs from the counter 4 and its result is dropped. A
        /// null result leaves the current list as it is.
        /// </summary>
        public void Search()
        {
            int locker = Interlocked.Increment(ref _searchlocker);
            ThreadPool.QueueUserWorkItem(o =>
            {
                IList searchResult = OnExecSearch();
                if (locker != _searchlocker) 
                    return;
                if (searchResult != null)
                {
                    // The item returned here is made current in the new view, so the previous
                    // selection survives a reload when the derived hook finds it in the new list.
                    object prevItem = OnLocalizarRegistro(searchResult);
                    _content.Dispatcher.Invoke(new ShowSearchResultDelegate(ShowSearchResult), DispatcherPriority.DataBind, searchResult, prevItem);
                }
            }); 
            
        }

        private delegate void ShowSearchResultDelegate(IList data, object prevItem);

        /// <summary>
        /// Runs on the UI thread through the dispatcher call in Search.
        /// </summary>
        private void ShowSearchResult(IList data, object prevItem)
        {
            // Detach from the old view so its current-item events no longer reach this controller.
            if (_currentData != null)
            {
                _currentData.CurrentChanged -= currentData_CurrentChanged;
                _currentData.CurrentChanging -= currentData_CurrentChanging;
            }
            _currentData = (CollectionView)CollectionViewSource.GetDefaultView(data);
            // The previous item is restored before the handlers are attached, so repositioning the
            // new view does not run the CurrentChanging or CurrentChanged logic.
            if (prevItem != null)
            {
                _currentData.MoveCurrentTo(prevItem);
            }
            _currentData.CurrentChanged += currentData_CurrentChanged;
            _currentData.CurrentChanging += currentData_CurrentChanging;
            _content.lvResult.ItemsSource = _currentData;
            _content.lvResult.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(lvResult_MouseDoubleClick);
            _content.lvResult.ScrollIntoView(prevItem);

        }


        /// <summary>
        /// Acts only on a double click while the result list is expanded and a row is selected;
        /// after forcing a repaint of that row it collapses the search zone so the detail panel
        /// shows, and scrolls the row into view.
        /// </summary>
        void lvResult_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_content.lvResult.SelectedItem != null && _searchExpanded)
            {
                // LAS SIGUIENTES INSTRUCCIONES SON PARA FORZAR LA REPINTADA DEL ITEM SELECCIONADO
                if (_content.lvResult.SelectedIndex != _content.lvResult.Items.Count - 1)
                {
                    _content.lvResult.SelectedIndex = _content.lvResult.SelectedIndex + 1;
                    Thread.Sleep(100);
                    _content.lvResult.SelectedIndex = _content.lvResult.SelectedIndex - 1;
                }
                else
                {
                    // For the last row the bounce goes back one and forward again, since moving
                    // forward would pass the end; with a single row this is index 0 to -1 and back
                    // to 0.
                    _content.lvResult.SelectedIndex = _content.lvResult.SelectedIndex - 1;
                    Thread.Sleep(100);
                    _content.lvResult.SelectedIndex = _content.lvResult.SelectedIndex + 1;
                }
                
                SwitchSearchZone();
                _content.lvResult.ScrollIntoView(_content.lvResult.SelectedItem);
            }
        }

        /// <summary>
        /// Runs before the view's current item moves. When the move can be cancelled, it is refused
        /// if EndEdit cannot close the pending work, and the list selection is set back to the
        /// view's current item so the two stay in step.
        /// </summary>
        void currentData_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if (e.IsCancelable)
            {
                e.Cancel = !EndEdit();
                // The mode becomes View whether or not the move was cancelled.
                ChangeState(EditBaseControllerState.View);
                if (e.Cancel)
                {
                    _content.lvResult.SelectedItem = _currentData.CurrentItem;
                }
            }

            

        }

        /// <summary>
        /// Closes pending work and reports whether the current item may be left. Edit gives false.
        /// Add with data inserts only when validation and DoInsert both succeed, then moves to View
        /// and reloads; otherwise it gives false and stays in Add. Add without data gives true with
        /// no insert, and every other state gives true.
        /// </summary>
        public bool EndEdit()
        {
            bool endEdit = false;
            switch (State)
            {
                case EditBaseControllerState.Edit:
                    endEdit = false;
                    break;

                case EditBaseControllerState.Add:
                    // HasData looks only at editable TextBoxes, so a new record whose only change
                    // is a ticked CheckBox counts as empty and nothing is inserted.
                    if (HasData)
                    {
                        if (ValidateCurrent(true))
                        {
                            if (DoInsert())
                            {
                                ChangeState(EditBaseControllerState.View);
                                // Reload so the inserted row appears in the list.
                                Search();
                                endEdit = true;
                            }
                        }
                    }
                    else
                    {
                        endEdit = true;
                    }
                    break;

                default:
                    endEdit = true;
                    break;

            }
            return endEdit;
        }

        /// <summary>
        /// Closing is allowed only when EndEdit succeeds, so asking may itself insert a pending new
        /// record.
        /// </summary>
        public override bool AllowClose
        {
            get { return EndEdit(); }
        }

        /// <summary>
        /// Derived search query, run on a pool thread; returning null means nothing new is shown.
        /// </summary>
        protected virtual IList OnExecSearch()
        {
            return null;
        }

        /// <summary>
        /// Runs on the same pool thread right after the search; returns the item of the new list to
        /// make current, or null.
        /// </summary>
        protected virtual object OnLocalizarRegistro(IList view)
        {
            return null;
        }

        /// <summary>
        /// Called synchronously with the view's new current item.
        /// </summary>
        protected virtual void OnSearchCurrentChanged(object current)
        {
            
        }

        /// <summary>
        /// Runs on a pool thread when RefreshCurrentAsync is true; a non-null dataResult is passed
        /// on to OnRefreshCurrentAsync.
        /// </summary>
        protected virtual void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
        }

        /// <summary>
        /// Receives the data loaded by OnSearchCurrentChangedAsync, only while the view's current
        /// item is still the one it was loaded for.
        /// </summary>
        protected virtual void OnRefreshCurrentAsync(object data)
        {
        }

        /// <summary>
        /// Every activation re-runs the search.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            Search();
        }
        /// <summary>
        /// Derived insert of the new record; returning true moves the controller from Add to View
        /// and reloads the list.
        /// </summary>
        protected virtual bool DoInsert()
        {
            return false;
        }

        /// <summary>
        /// Writes the value of one edited control back to storage. For each supported type it reads
        /// the path of the binding on that type's value property and the property's present value,
        /// then calls DoInternalUpdate. The control must have a Binding on that property, since
        /// GetBinding returns null otherwise; unsupported types give false.
        /// </summary>
        protected virtual bool DoUpdate(Control control)
        {
            string fieldName = string.Empty;
            object fieldValue = null;

            // TextBoxDecimal is tested before TextBox, so if it is also a TextBox its Value
            // property is written rather than its Text.
            if (control is TextBoxDecimal)
            {
                fieldName = BindingOperations.GetBinding(control, TextBoxDecimal.ValueProperty).Path.Path;
                fieldValue = control.GetValue(TextBoxDecimal.ValueProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }
            if (control is TextBox)
            {
                fieldName = BindingOperations.GetBinding(control, System.Windows.Controls.TextBox.TextProperty).Path.Path;
                fieldValue = control.GetValue(System.Windows.Controls.TextBox.TextProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }

            if (control is CheckBox || control is RadioButton)
            {
                fieldName = BindingOperations.GetBinding(control, ToggleButton.IsCheckedProperty).Path.Path;
                fieldValue = control.GetValue(ToggleButton.IsCheckedProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }
            

            

            // The image is turned back into a byte array by ImageArrayConverter before writing.
            var photo = control as Photo;
            if (photo != null)
            {
                fieldName = BindingOperations.GetBinding(control, Photo.ImageProperty).Path.Path;
                var converter = new ImageArrayConverter();
                 
                fieldValue = (byte[]) converter.ConvertBack(photo.Image, typeof(Array), null, CultureInfo.InvariantCulture);
                return DoInternalUpdate(fieldName, fieldValue);
            }
            if (control is Microsoft.Windows.DateControls.DatePicker)
            {
                fieldName = BindingOperations.GetBinding(control, Microsoft.Windows.DateControls.DatePicker.ValueProperty).Path.Path;
                fieldValue = control.GetValue(Microsoft.Windows.DateControls.DatePicker.ValueProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }

            


            if (control is RadDatePicker)
            {
                fieldName = BindingOperations.GetBinding(control, RadDatePicker.SelectedDateProperty).Path.Path;
                fieldValue = control.GetValue(RadDatePicker.SelectedDateProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }
            
            if (control is ComboBox)
            {
                fieldName = BindingOperations.GetBinding(control, ComboBox.SelectedValueProperty).Path.Path;
                fieldValue = control.GetValue(ComboBox.SelectedValueProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }

            if (control is TimeSpanUpDown)
            {
                fieldName = BindingOperations.GetBinding(control, TimeSpanUpDown.ValueProperty).Path.Path;
                fieldValue = control.GetValue(TimeSpanUpDown.ValueProperty);
                // The value must be non-null for the cast. A zero duration is stored as null; any
                // other is stored as a DateTime on a fixed base date plus the span's ticks, so 1 h
                // 30 min becomes that date at 01:30.
                if (((TimeSpan) fieldValue) != new TimeSpan(0, 0, 0, 0))
                {
                    DateTime dt = new DateTime(2000, 1, 1); 
                    dt = dt.AddTicks(((TimeSpan)fieldValue).Ticks);
                    return DoInternalUpdate(fieldName, dt);
                }
                fieldValue = null;
                return DoInternalUpdate(fieldName, fieldValue);
            }

            if (control is NumericUpDown)
            {
                fieldName = BindingOperations.GetBinding(control, NumericUpDown.ValueProperty).Path.Path;
                fieldValue = control.GetValue(NumericUpDown.ValueProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }

            if (control is Rating)
            {
                fieldName = BindingOperations.GetBinding(control, Rating.ValueProperty).Path.Path;
                fieldValue = control.GetValue(Rating.ValueProperty);
                return DoInternalUpdate(fieldName, fieldValue);
            }

            // The value comes from the picker's DataContext, not its SelectedColor, and only the
            // last six characters of its text are kept: "#FF00AA11" (nine characters) becomes
            // "00AA11"; shorter text is kept whole.
            var customColorPicker = control as CustomColorPicker;
            if (customColorPicker != null)
            {
                fieldName = BindingOperations.GetBinding(control, CustomColorPicker.SelectedColorProperty).Path.Path;
                fieldValue = customColorPicker.DataContext;
                if (fieldValue!=null)
                {
                    string color = fieldValue.ToString();
                    if (color.Length > 6)
                    {
                        color = color.Substring(color.Length - 6, 6);
                    }
                    fieldValue = color;
                }

                return DoInternalUpdate(fieldName, fieldValue);
            }
            return false;
        }

        /// <summary>
        /// Asks for confirmation, then prints the current search view through a PrintListView laid
        /// out with the detail panel's printableGridResult resource. Gives true only when the user
        /// confirms, accepts the print dialog and PrintDocument succeeds; a null Security.Current,
        /// declining or cancelling gives false, and a print failure shows an error and gives false.
        /// </summary>
        protected virtual bool DoPrint()
        {
            if (Security.Current == null)
            {
                return false;
            }
            if (MessageBoxPridaBex.Show(TextResources.PrintList, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                PrintListView print = new PrintListView();
                print.printListView.ItemsSource = _currentData;
                ViewBase gridResultMapPrint = this.DetailContent.TryFindResource("printableGridResult") as ViewBase;
                print.printListView.ReportBody = gridResultMapPrint;

                PrintDialog printDialog = new PrintDialog();
                bool? dialogResult = printDialog.ShowDialog();
                bool printed = true;
                // printed is still true here, so the test holds only when the dialog returned
                // true; false or null skip printing.
                if (dialogResult.GetValueOrDefault() == printed && dialogResult.HasValue)
                {
                    // The paginator gets the default ticket's page size truncated to whole units
                    // and a margin of 5 on each side, and the job's page size is set to match.
                    Size size = new Size((int) (printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize.Width),
                        (int) (printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize.Height));
                    printDialog.PrintTicket.PageMediaSize = printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize;
                    Controls.PrintableListView.DocumentPaginatorExtention dp = new Controls.PrintableListView.DocumentPaginatorExtention(print.printListView, new Thickness(5), size);
                    try
                    {
                        printDialog.PrintDocument(dp, "Listado");
                        printed = true;
                    }
                    catch
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorPrintList, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        printed = false;
                    }
                    return printed;
                }
            }
            return false;
        }

        /// <summary>
        /// Derived controllers may return their own command set; ToolCommands calls this once and
        /// caches the result.
        /// </summary>
        protected virtual ToolCommandsEditBase OnCreateToolCommands()
        {
            return new ToolCommandsEditBase(this);
        }
        
        /// <summary>
        /// Derived controllers give the table, key column name and key value of the current record;
        /// DoInternalUpdate sends every field write to that row.
        /// </summary>
        protected virtual void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = string.Empty;
            tableKeyName = string.Empty;
            tableKeyValue = null;
        }

        /// <summary>
        /// Writes one column of the current row and returns the result of Service.Common.Update. A
        /// dotted binding path keeps only its last segment as the column: "Address.City" becomes
        /// "City". The key check compares the full path with tableKeyName ignoring case and calls
        /// OnTableKeyUpdated when the key column itself was written.
        /// </summary>
        protected bool DoInternalUpdate(string fieldName, object fieldValue)
        {
            string tableName;
            string tableKeyName;
            object tableKeyValue;
            var fieldUpd = fieldName;
            GetParamsUpdate(out tableName, out tableKeyName, out tableKeyValue);
            string[] parts = fieldName.Split('.');
            if (parts.Length > 1)
            {
                fieldUpd = parts[parts.Length-1];
            }
            var ok = Service.Common.Update(tableName, fieldUpd, fieldValue, tableKeyName, tableKeyValue);

            if (fieldName.Equals(tableKeyName, StringComparison.CurrentCultureIgnoreCase))
            {
                OnTableKeyUpdated();
            }

            return ok;
        }

        /// <summary>
        /// Hook run after the key column is written; the base does nothing.
        /// </summary>
        protected virtual void OnTableKeyUpdated()
        {}
        
        /// <summary>
        /// Raises StateChanged with the new and the previous state.
        /// </summary>
        protected virtual void OnStateChanged(EditBaseControllerStateChangedEventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }
        /// <summary>
        /// Hook that cancels a switch of the search zone when pending work cannot be closed.
        /// </summary>
        protected virtual void OnSwitchSearchZone(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !EndEdit();
        }

        protected virtual void OnInitInsert()
        {
        }
        /// <summary>
        /// The base version changes no data: it clears the detail, disables it, makes View current
        /// (already so when entered through InitDelete) and reloads the list.
        /// </summary>
        protected virtual void OnInitDelete()
        {
            DetailContent.DataContext = null;
            _content.grdMain.IsEnabled = false;
            ChangeState(EditBaseControllerState.View);
            Search();
        }

        /// <summary>
        /// Prints, then reloads the list whatever the print result.
        /// </summary>
        protected void OnInitPrint()
        {
            DoPrint();
            Search();
        }
        /// <summary>
        /// Reads Content first so the form exists before anything below, then returns at once when
        /// the controller was already initialized. InitialState picks the opening layout: Search
        /// sizes grdMain to the detail panel and expands the result list, Add and Edit start an
        /// insert, and View only searches.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);
            var control = Content;
            if (Initialized)
            {
                return;
            }
            switch (InitialState)
            {
                case EditBaseControllerState.Search:
                    _content.grdMain.Height = DetailContent.Height;
                    _content.grdMain.Width = DetailContent.Width;
                    // _searchExpanded starts false, so this call takes the expanding branch and
                    // leaves the list shown with the detail hidden.
                    SwitchSearchZone();
                    Search();
                    State = EditBaseControllerState.Search;
                    break;
                case EditBaseControllerState.Edit:
                case EditBaseControllerState.Add:
                    InitInsert();
                    Search();
                    break;
                case EditBaseControllerState.View:
                    Search();
                    break;
            }
        }

        /// <summary>
        /// The default gives the same message for every exception; derived controllers can map
        /// specific errors.
        /// </summary>
        protected virtual string TranslateErrorMessageOnUpdate(Exception e)
        {
            return TextResources.ErrorActualizarInformacion;
        }

        /// <summary>
        /// Takes the result columns (gridResult) and the search panel (paramSearch) from the detail
        /// panel's resources, binds the search panel to SearchParams, and reruns the search
        /// whenever a search parameter changes.
        /// </summary>
        private void InicializaDataGrid()
        {
            var gridResultMap = this.DetailContent.TryFindResource("gridResult") as ViewBase;
            this._content.lvResult.View = gridResultMap;
            var paramSearch = this.DetailContent.TryFindResource("paramSearch") as ContentControl;
            this._content.grpSearch.Content = paramSearch;
            this._content.grpSearch.DataContext = this.SearchParams;
            this.SearchParams.SearchPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SearchParamsPropertyChanged);
        }

        /// <summary>
        /// Builds a Button pinned to exactly the given size by setting Width, MinWidth and
        /// MaxWidth, and likewise the heights, to one value.
        /// </summary>
        private static System.Windows.FrameworkElement CreateFixedSizeLabel(string text, Size size)
        {
            var label = new Button { Content = text, FontSize = 64 };
            label.MaxWidth = label.Width = size.Width;
            label.MinWidth = size.Width;
            label.MaxHeight = label.Height = size.Height;
            label.MinHeight = size.Height;
            return label;
        }

        /// <summary>
        /// Every search parameter change starts a new search; older ones still running are dropped
        /// by the generation check in Search.
        /// </summary>
        protected void SearchParamsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.Search();
        }

        /// <summary>
        /// Installs the toolButtons and toolButtons2 resources when present; grdElements is shown
        /// only when the second set exists. The main tool area binds to ToolCommands, which creates
        /// the command set if needed.
        /// </summary>
        private void InicializaToolStrip()
        {
            var toolButtons = this.DetailContent.TryFindResource("toolButtons") as ContentControl;
            var toolButtons2 = this.DetailContent.TryFindResource("toolButtons2") as ContentControl;
            if (toolButtons != null)
            {
                this._content.toolCommand.Content = toolButtons;
            }
            if (toolButtons2 != null)
            {
                this._content.toolCommand2.Content = toolButtons2;
                this._content.grdElements.Visibility = Visibility.Visible;
            }
            else
            {
                this._content.grdElements.Visibility = Visibility.Hidden;
            }
            this._content.toolMain.DataContext = this.ToolCommands;
        }

        /// <summary>
        /// Toggles between a collapsed search zone, where the detail panel shows, and an expanded
        /// one, where the result list takes the space. The shift is the detail panel's height less
        /// 90; for a panel 400 high it is 310.
        /// </summary>
        public void SwitchSearchZone()
        {
            double desplazamiento = this.DetailContent.Height - 90d;
            // Collapsing: toolbar, search group, list and detail all move down by the shift, and
            // the list shrinks to 740 minus it, 430 in the example.
            if (_searchExpanded)
            {
                this._content.BeginInit();
                Thickness thickness = _content.toolMain.Margin;
                Thickness thickness1 = new Thickness(thickness.Left, thickness.Top + desplazamiento, thickness.Right, thickness.Bottom);
                _content.toolMain.Margin = thickness1;
                thickness = _content.grpSearch.Margin;
                thickness1 = new Thickness(thickness.Left, thickness.Top + desplazamiento, thickness.Right,
                                           thickness.Bottom);
                _content.grpSearch.Margin = thickness1;
                thickness = _content.lvResult.Margin;
                thickness1 = new Thickness(thickness.Left, thickness.Top + desplazamiento, thickness.Right, 0);
                _content.lvResult.Margin = thickness1;
                _content.lvResult.Height = 740-desplazamiento;
                thickness = _content.grdMain.Margin;
                thickness1 = new Thickness(thickness.Left, thickness.Top + desplazamiento, thickness.Right,
                                           thickness.Bottom);
                _content.grdMain.Margin = thickness1;
                // In Classic mode the detail panel is enabled only when the last search returned
                // rows or a record is being added; otherwise it is enabled unconditionally.
                if (this.Classic)
                {
                    if (_currentData != null && (_currentData.Count != 0 || State == EditBaseControllerState.Add))
                    {
                        this._content.grdMain.IsEnabled = true;
                    }
                }
                else
                {
                    this._content.grdMain.IsEnabled = true;
                }
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("/IMGS/Iconos/Shortcut.png", UriKind.Relative);
                image.EndInit();
                this._content.btnMinMaxButton.Image = image;
                image = null;
                this._content.btnMinMaxButton.Text = TextResources.Contraer;
                this._content.EndInit();
            }
            else
            {
                // Expanding: toolbar, search group and list get fixed top margins and the list its
                // full 740 height, while the detail moves to a top of 10 minus the shift, -300 for
                // a 400-high panel, and is disabled.
                this._content.BeginInit();
                Thickness thickness = _content.toolMain.Margin;
                Thickness thickness1 = new Thickness(thickness.Left, 90d, thickness.Right, thickness.Bottom);
                _content.toolMain.Margin = thickness1;
                thickness = _content.grpSearch.Margin;
                thickness1 = new Thickness(thickness.Left, 164d, thickness.Right,
                                           thickness.Bottom);
                _content.grpSearch.Margin = thickness1;
                thickness = _content.lvResult.Margin;
                thickness1 = new Thickness(thickness.Left, 267d, thickness.Right, 0);
                _content.lvResult.Margin = thickness1;
                _content.lvResult.Height = 740;
                thickness = _content.grdMain.Margin;
                thickness1 = new Thickness(thickness.Left, -desplazamiento + 10d, thickness.Right,
                                           thickness.Bottom);
                _content.grdMain.Margin = thickness1;
                this._content.grdMain.IsEnabled = false;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("/IMGS/Iconos/ShortcutR.png", UriKind.Relative);
                image.EndInit();
                this._content.btnMinMaxButton.Image = image;
                image = null;
                this._content.btnMinMaxButton.Text = TextResources.Expandir;
                this._content.EndInit();
            }
            // The flag flips only after the layout has changed, so during this call it still
            // describes the old layout.
            _searchExpanded = !_searchExpanded;
          
        }

        /// <summary>
        /// Ignores a change to the current state, so no event fires. Entering Add clears the list
        /// selection before the new state is stored, which needs the form to exist.
        /// </summary>
        protected void ChangeState(EditBaseControllerState newState)
        {
            if (_state == newState)
                return;

            var prevState = _state;
            if (newState == EditBaseControllerState.Add)
            {
                _content.lvResult.SelectedItem = null;
            }
            _state = newState;
            OnStateChanged(new EditBaseControllerStateChangedEventArgs(State, prevState));
        }

        /// <summary>
        /// An edit of a shown record turns View or Search into Edit; Edit stays, and Add or any
        /// other state is left as is, so typing into a new record does not leave Add.
        /// </summary>
        protected void NotificaCambio(Control control)
        {
            switch (State)
            {
                case EditBaseControllerState.View:
                case EditBaseControllerState.Search:
                    ChangeState(EditBaseControllerState.Edit);
                    break;
                case EditBaseControllerState.Edit:
                    break;
            }
        }

        protected virtual void InitDataControls()
        {
        }

        /// <summary>
        /// Hooks a control's binding events by type and adds it to m_controlesEdicion; other types
        /// are ignored. TextBoxes alone are set to upper case, also get TargetUpdated and
        /// TextChanged, and enter change tracking; registering the same TextBox twice throws from
        /// the dictionary Add.
        /// </summary>
        protected void RegisterDataControl(Control control)
        {
            // Checked before TextBox, so if TextBoxDecimal is also a TextBox it gets neither upper
            // casing nor change tracking.
            if (control is TextBoxDecimal)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is TextBox)
            {
                var textBox = control as TextBox;
                textBox.CharacterCasing = CharacterCasing.Upper;
                RegisterDataControl(control, SourceUpdated, TargetUpdated);
                textBox.TextChanged += ControlDatoChanged;
                m_controlesEdicion.Add(control);
                _traceEditControls.Add(control, false);
                return;
            }

            if (control is CheckBox)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            if (control is RadioButton)
            {
                RegisterDataControl(control, SourceUpdated, (EventHandler<DataTransferEventArgs>) null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is Photo)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is Microsoft.Windows.DateControls.DatePicker)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is RadDatePicker)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }

            if (control is ComboBox)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }

            if (control is TimeSpanUpDown)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is NumericUpDown)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is Rating)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
            if (control is CustomColorPicker)
            {
                RegisterDataControl(control, SourceUpdated, null);
                m_controlesEdicion.Add(control);
                return;
            }
            
        }

        /// <summary>
        /// Null controls are skipped. The handlers fire only for bindings with
        /// NotifyOnSourceUpdated or NotifyOnTargetUpdated set.
        /// </summary>
        protected void RegisterDataControl(Control control, EventHandler<DataTransferEventArgs> sourceUpdated, EventHandler<DataTransferEventArgs> targetUpdated)
        {
            if (control == null)
            {
                return;
            }
            if (sourceUpdated != null)
            {
                Binding.AddSourceUpdatedHandler(control, sourceUpdated);
            }
            if (targetUpdated != null)
            {
                Binding.AddTargetUpdatedHandler(control, targetUpdated);
            }
        }

        /// <summary>
        /// A binding has just pushed a value into the box; from now on its text changes count as
        /// user edits.
        /// </summary>
        protected void TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (_traceEditControls.ContainsKey(sender as Control))
            {
                _traceEditControls[sender as Control] = true;
            }
        }

        /// <summary>
        /// A control's binding has written a new value to its source. In Add this tries to finish
        /// the insert through EndEdit. In Edit or View the field is written at once with DoUpdate;
        /// a failure puts a validation error carrying the exception on the control's binding, so
        /// later ValidateCurrent calls fail. After a successful write the state returns to View
        /// only if no control has errors, and the list is reloaded. Search and other states do
        /// nothing.
        /// </summary>
        protected void SourceUpdated(object sender, DataTransferEventArgs e)
        {
            switch (State)
            {
                case EditBaseControllerState.Add:
                    EndEdit();
                    break;
                case EditBaseControllerState.Edit:
                case EditBaseControllerState.View:
                    var actualizado = false;
                    Control control = e.TargetObject as Control;
                    try
                    {
                        actualizado = DoUpdate(control);
                    }
                    catch (ConstraintException constrInex)
                    {
                        TranslateErrorMessageOnUpdate(constrInex);
                        actualizado = false;
                        if (control != null)
                        {
                            var be = control.GetBindingExpression(e.Property);
                            System.Windows.Controls.Validation.MarkInvalid(be,
                                                                           new ValidationError(
                                                                               new ExceptionValidationRule(), be, null,
                                                                               constrInex));
                        }
                    }
                    catch (Exception ex)
                    {
                        TranslateErrorMessageOnUpdate(ex);
                        actualizado = false;
                        if (control != null)
                        {
                            var be = control.GetBindingExpression(e.Property);
                            System.Windows.Controls.Validation.MarkInvalid(be,
                                                                           new ValidationError(
                                                                               new ExceptionValidationRule(), be, null,
                                                                               ex));
                        }
                    }
                    if (actualizado)
                    {
                        if (ValidateCurrent(false))
                        {
                            ChangeState(EditBaseControllerState.View);
                        }
                        Search();
                    }
                    break;
            }
        }

        protected virtual void OnPreviousRefreshCurrentAsync(object currentItem)
        {}

        protected virtual void OnPostRefreshCurrentAsync()
        {}

        /// <summary>
        /// Moves to Edit only for a tracked TextBox whose flag is set, so text loaded while the
        /// flag is still false is not treated as an edit.
        /// </summary>
        protected void ControlDatoChanged(object sender, EventArgs e)
        {
            if (_traceEditControls.ContainsKey(sender as Control) && _traceEditControls[sender as Control])
                NotificaCambio(sender as Control);
        }

        /// <summary>
        /// Runs after the view's current item changes, only in View or Search: it clears every
        /// TextBox flag, loads the new item into the detail and settles in View. Moves during Edit
        /// or Add skip all of this.
        /// </summary>
        private void currentData_CurrentChanged(object sender, EventArgs e)
        {
            if (State == EditBaseControllerState.View || State == EditBaseControllerState.Search)
            {
                // The keys are copied to an array first because writing a dictionary value while
                // enumerating its Keys collection throws; with no keys the array is resized to
                // zero and the loop does nothing.
                var keys = _traceEditControls.Keys;
                var arr = new Control[1];
                Array.Resize(ref arr, keys.Count);
                keys.CopyTo(arr, 0);
                foreach (var key in arr)
                {
                    _traceEditControls[key] = false;
                }
                SearchCurrentChanged(_currentData.CurrentItem);
                ChangeState(EditBaseControllerState.View);
            }
            

        }

        /// <summary>
        /// Calls the synchronous hook and refreshes command availability. When RefreshCurrentAsync
        /// is on, it calls OnPreviousRefreshCurrentAsync, then loads extra data on a pool thread
        /// and passes it with the item to _content.Dispatch.
        /// </summary>
        private void SearchCurrentChanged(object currentItem)
        {
            OnSearchCurrentChanged(currentItem);
            if (_toolCommands != null)
            { _toolCommands.RaiseCanExecutedChanged(); }
            if (RefreshCurrentAsync)
            {
                OnPreviousRefreshCurrentAsync(currentItem);
                ThreadPool.QueueUserWorkItem(curent =>
                {
                    object data;
                    OnSearchCurrentChangedAsync(curent, out data);
                    // A null result skips both OnRefreshCurrentAsync and
                    // OnPostRefreshCurrentAsync.
                    if (data != null)
                    {
                        _content.Dispatch((c, ci, d) =>
                        {
                            // The result is dropped if the user moved to another item while it
                            // loaded, so data for an old row never replaces the shown one.
                            if (_currentData.CurrentItem != ci)
                                return;
                            OnRefreshCurrentAsync(d);
                            OnPostRefreshCurrentAsync();
                        }, currentItem, data);
                    }
                }, currentItem);
            }
        }

        /// <summary>
        /// Derived controllers return true to load extra data for each new current item in the
        /// background.
        /// </summary>
        public virtual bool RefreshCurrentAsync
        {
            get { return false; }
        }

        /// <summary>
        /// Raised on a pool thread; Search itself only queues its work, so it may start from here.
        /// </summary>
        void timerMain_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timerMain.Enabled = false;
            Search();
        }

        /// <summary>
        /// Succeeds when no registered control has a validation error; an empty list passes.
        /// </summary>
        protected virtual bool ValidateCurrent(bool notificar)
        {
            return m_controlesEdicion.All(ctrl => !Validation.GetHasError(ctrl));
        }

        /// <summary>
        /// True when at least one registered TextBox that is enabled and not read-only has text;
        /// other control types are not considered.
        /// </summary>
        protected virtual bool HasData
        {
            get { return m_controlesEdicion.OfType<TextBox>().Any(txtControl => txtControl.IsEnabled && !txtControl.IsReadOnly && !String.IsNullOrEmpty(txtControl.Text)); }
        }
    }
}
