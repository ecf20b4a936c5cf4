/*
 * Lets the user pick a stored selector, fill in its parameters, run it to get a candidate customer
 * list, and then add those customers to a campaign or remove them from it; the list can also be
 * exported to a spreadsheet. Changing the current selector parses its raw text into `_parameters`,
 * and editing any parameter re-raises `SelectorDescription`. The test command runs the query on a
 * thread-pool thread and marshals the result back through the customers view's dispatcher into
 * `_customers`. The apply command works on a snapshot of `_customers` in the background. The
 * running flags feed the commands' CanExecute checks, so each button is disabled while its work is
 * in flight.
 */
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.API.Common;
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.Windows.Source.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Pridabex.Windows.ViewModel
{
    class CampaignSelectorClientesViewModel:ViewModelBase
    {
        #region Attributes

        /// <summary>
        /// The values double as the integers exposed through `ActiveStep`: 0 is the parameter step
        /// and 1 is the customer list step.
        /// </summary>
        private enum ActiveView { Parameters=0, Customer = 1}

        /// <summary>
        /// Set to true once the add loop finishes, and raises its change notification like any
        /// other bound property.
        /// </summary>
        private bool? _blnIsDialogClose;
        private CampaignRowKey _campaignKey;
        private List<CampaignClienteRow> _customersSource;
        private DelegateCommand _testSelectorCommand;
        private DelegateCommand _applySelectorCommand;
        private DelegateCommand _deleteCustomerCommand;
        private DelegateCommand _exportCommand;
        private CollectionView _selectorsView;
        private CollectionView _customersView;
        /// <summary>
        /// Working list behind the customer grid: the test run refills it, the delete command trims
        /// it, apply takes a snapshot of it, and export reads it.
        /// </summary>
        private List<CampaignClienteRow> _customers;

        /// <summary>
        /// Chooses what the apply command does: remove the listed customers from the campaign when
        /// true, add them when false.
        /// </summary>
        private bool _isDeleteMode;
        private bool _isTestSelectorRunning;
        private bool _isApplySelectorRunning;
        private ActiveView _activeView;

        /// <summary>
        /// Rebuilt from the current selector's raw text on each selection change, one entry per
        /// brace placeholder, in text order.
        /// </summary>
        private List<SelectorParameter> _parameters;
        private CollectionView _parametersView;
        /// <summary>
        /// Counts the customers added so far during an apply run; it is bound for progress display.
        /// </summary>
        private int _numAdded;
        private bool _isAdding;

        /// <summary>
        /// True while adding and false while removing; exposed as a `Visibility` through
        /// `ShowCounters`.
        /// </summary>
        private bool _showCounters;

        #endregion

        #region Constructors

        public CampaignSelectorClientesViewModel(CampaignRowKey campaignKey, List<CampaignClienteRow> customers, List<Selector> selectors, bool isDeleteMode)
        {
            _campaignKey = campaignKey;
            // `CurrentChanged` drives parameter parsing. The constructor does not call the handler
            // itself, so `_parameters` stays empty until the current item changes.
            _selectorsView = CollectionViewSource.GetDefaultView(selectors) as CollectionView;
            _selectorsView.CurrentChanged += SelectorsViewCurrentChanged;
            _isDeleteMode = isDeleteMode;
            // Starting empty makes `MessageNoCustomersVisibility` Visible and keeps Apply and
            // Export unable to execute until a test run fills the list.
            _customers = new List<CampaignClienteRow>();
            _customersSource = customers;
            _isTestSelectorRunning = false;
            _isApplySelectorRunning = false;
            _activeView = ActiveView.Parameters;
            _parameters = new List<SelectorParameter>();
            _numAdded = 0;
            _isAdding = false;
        }

        #endregion

        #region Properties

        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set { _blnIsDialogClose = value; OnPropertyChanged("IsDialogClose"); }
        }

        public CollectionView Selectors
        {
            get { return _selectorsView; }
        }

        public CollectionView Customers
        {
            get
            {
                // Created lazily on first binding. The test and delete commands use
                // `_customersView.Dispatcher`, so this getter must have run before either command
                // executes.
                if (_customersView == null)
                {
                    _customersView = CollectionViewSource.GetDefaultView(_customers) as CollectionView;
                }

                return _customersView;
            }
        }

        public CollectionView Parameters
        {
            get
            {
                if (_parametersView == null)
                {
                    _parametersView = CollectionViewSource.GetDefaultView(_parameters)  as CollectionView;
                }

                return _parametersView;
            }
        }

        /// <summary>
        /// Recomputed on every read from the current selector text, with the parameter values
        /// substituted in.
        /// </summary>
        public string SelectorDescription
        {
            get { return GetParsedDescription(); }
        }

        public bool IsTestSelectorRunning
        {
            get { return _isTestSelectorRunning; }
        }

        public bool IsApplySelectorRunning
        {
            get { return _isApplySelectorRunning; }
        }

        public Visibility MessageNoCustomersVisibility
        {
            get
            {
                // Only the count of `_customers` decides this, so callers must raise the
                // notification after every change to the list.
                return _customers.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int ActiveStep
        {
            get { return (int)_activeView; }
            set
            {
                // Any undefined integer falls back to the parameter step; for example, setting 5
                // leaves `ActiveStep` at 0.
                if (Enum.IsDefined(typeof(ActiveView), value))
                {
                    _activeView = (ActiveView)value;
                }
                else
                {
                    _activeView = ActiveView.Parameters;
                }

                OnPropertyChanged("ActiveStep");
            }
        }

        public int NumAdded
        {
            get { return _numAdded; }
            set { _numAdded = value; OnPropertyChanged("NumAdded"); }
        }

        public bool IsAdding
        {
            get { return _isAdding; }
        }

        public Visibility ShowCounters
        {
            get
            {
                return _showCounters ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Commands

        #region TestSelectorCommand

        public ICommand TestSelectorCommand
        {
            get
            {
                if (_testSelectorCommand == null)
                {
                    // The CanExecute delegate depends on the current selector and the running
                    // flag, so both the selection and the end of a run must lead to
                    // `RaiseCanExecuteChanged`.
                    _testSelectorCommand = new DelegateCommand(TestSelectorCommandExecute, TestSelectorCommandCanExecute);
                }
                return _testSelectorCommand;
            }
        }

        private void TestSelectorCommandExecute()
        {
            // The flag is set and CanExecute re-raised before work is queued, so the button
            // disables at once.
            _isTestSelectorRunning = true;
            OnPropertyChanged("IsTestSelectorRunning");
            _testSelectorCommand.RaiseCanExecuteChanged();

            ThreadPool.QueueUserWorkItem(o =>
            {
                // Read on the worker thread; when no selector is current, nothing further happens.
                var selector = _selectorsView.CurrentItem as Selector;
                if (selector != null)
                {
                    List<CampaignClienteRow> customers;

                    try
                    {
                        // Each edited parameter becomes a `SelectorParametro` (name, visual
                        // description, type, value), and the SQL sent has every placeholder
                        // reduced to its name by `ConvertRawToSql`.
                        List<SelectorParametro> parameters = _parameters.Select(item => new SelectorParametro(item.Nombre, item.VisualDescription, item.Tipo, item.Valor)).ToList();
                        customers = Service.Campaign.ExecuteSelector(ConvertRawToSql(selector.TextoRAW), parameters);
                    }
                    catch (Exception)
                    {
                        // Any failure, including a parse error in `ConvertRawToSql`, yields an
                        // empty list, so the view shows the no-customers message rather than an
                        // error.
                        customers = new List<CampaignClienteRow>();
                    }

                    // Switches to the view's UI thread because `_customers` backs a bound view;
                    // `Invoke` blocks the worker until the update finishes.
                    _customersView.Dispatcher.Invoke(new MethodInvoker(() =>
                    {
                        _customers.Clear();
                        // Rows for which `Const.IsClienteVarios` is true for their ClienteID are
                        // dropped from the result.
                        foreach (CampaignClienteRow customer in customers.Where(item => !Const.IsClienteVarios(item.ClienteID)))
                        {
                            _customers.Add(customer);
                        }

                        // A plain `List` raises no collection notifications, so the view must be
                        // refreshed by hand after the list is refilled.
                        _customersView.Refresh();

                        OnPropertyChanged("MessageNoCustomersVisibility");

                        _isTestSelectorRunning = false;
                        OnPropertyChanged("IsTestSelectorRunning");
                        _testSelectorCommand.RaiseCanExecuteChanged();

                        // Apply and Export both depend on `_customers.Count`, which has just
                        // changed.
                        _applySelectorCommand.RaiseCanExecuteChanged();
                        _exportCommand.RaiseCanExecuteChanged();

                        // Moves the wizard to the customer list step after results arrive, even
                        // when there are none.
                        ActiveStep = 1;
                    }), DispatcherPriority.DataBind);
                }
            });
        }

        private bool TestSelectorCommandCanExecute()
        {
            return _selectorsView.CurrentItem != null && !_isTestSelectorRunning;
        }

        #endregion

        #region ApplySelectorCommand

        public ICommand ApplySelectorCommand
        {
            get
            {
                if (_applySelectorCommand == null)
                {
                    _applySelectorCommand = new DelegateCommand(ApplySelectorCommandExecute, ApplySelectorCommandCanExecute);
                }
                return _applySelectorCommand;
            }
        }

        private void ApplySelectorCommandExecute()
        {
            // Resets the backing field directly, so no `NumAdded` notification is raised until the
            // first customer is added.
            _numAdded = 0;
            bool add = true;
            _isApplySelectorRunning = true;
            OnPropertyChanged("IsApplySelectorRunning");
            _applySelectorCommand.RaiseCanExecuteChanged();

            // The copy lets the background loop run unaffected if the UI thread deletes rows from
            // `_customers` meanwhile.
            var customersSnapshot = _customers.ToList();
            ThreadPool.QueueUserWorkItem(o =>
          {
              try
              {
              if (!_isDeleteMode)
              {
                  _showCounters = true;
                  OnPropertyChanged("ShowCounters");

                  var customers = new List<ClienteRowKey>();
                  foreach (var customer in customersSnapshot)
                  {
                      customers.Add(new ClienteRowKey { ClienteID = customer.ClienteID });
                  }

                  if (add)
                  {
                      _isAdding = true;

                      // A single key object is reused for every call, with only its ClienteID
                      // overwritten on each pass.
                      var customerKey = new ClienteRowKey();
                      foreach (ClienteRowKey customer in customers)
                      {
                          customerKey.ClienteID = customer.ClienteID;
                          Service.Campaign.AddCustomer(_campaignKey, customerKey);
                          // Each successful `AddCustomer` raises `NumAdded`, so the counter shows
                          // progress customer by customer.
                          _numAdded++;
                          OnPropertyChanged("NumAdded");
                      }

                      // After adding, the campaign is reloaded. If it is still in the editing
                      // state and has a non-empty template XML, its `campaignEstadoID` column is
                      // set to the Lista state through the generic update.
                      CampaignRow c = Service.Campaign.GetCampaign(_campaignKey);
                      if (c.CampaignEstadoID == (short)ixsaNex.Pridabex.Data.Entities.Campaign.EstadosCampaña.EnEdición && !String.IsNullOrEmpty(c.PlantillaXML))
                      {
                          Service.Common.Update("Campaign", "campaignEstadoID", (int)ixsaNex.Pridabex.Data.Entities.Campaign.EstadosCampaña.Lista, "campaignID", _campaignKey.CampaignID);
                      }

                      _isAdding = false;

                      IsDialogClose = true;
                  }
                  else
                  {
                      System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate (object arg)
                      {
                          MessageBoxPridaBex.Show(Localization.TextResources.LimiteCampaignClientes,"Pridabex",MessageBoxButtons.OK, MessageBoxIcon.Hand);
                          return null;
                      }, null);
                  }
              }
              else
              {
                  // Remove mode hides the counters and does not set `IsDialogClose`. Each snapshot
                  // row is stamped with this CampaignID before its removal call.
                  _showCounters = false;
                  OnPropertyChanged("ShowCounters");

                  var customerKey = new ClienteRowKey();
                  foreach (var customer in customersSnapshot)
                  {
                      customerKey.ClienteID = customer.ClienteID;
                      customer.CampaignID = _campaignKey.CampaignID;
                      Service.Campaign.RemoveCustomer(_campaignKey, customerKey);
                  }
              }

              }
              catch (Exception ex)
              {
                  // An exception stops the loop at the failing customer, and customers processed
                  // before it keep their changes. The message is posted asynchronously to the
                  // application dispatcher.
                  _isAdding = false;
                  System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate (object arg)
                  {
                      MessageBoxPridaBex.Show(ex.Message, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                      return null;
                  }, null);
              }

              // Runs after both success and failure, so the apply button becomes available again.
              _isApplySelectorRunning = false;
              OnPropertyChanged("IsApplySelectorRunning");
              _applySelectorCommand.RaiseCanExecuteChanged();
          });

            if (add)
            {
                // Shown on the UI thread right after the work is queued, so this message appears
                // while the add or remove loop is still running.
                MessageBoxPridaBex.Show(_isDeleteMode ? Localization.TextResources.CampaignSelectorClientesApplyRemove : Localization.TextResources.CampaignSelectorClientesApplyAdd,"Pridabex",MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private bool ApplySelectorCommandCanExecute()
        {
            // Requires a non-empty customer list from a test run and no apply already in progress.
            return _customers.Count > 0 && !_isApplySelectorRunning;
        }

        #endregion

        #region ExportCommand
        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new DelegateCommand(ExportCommandExecute, ExportCommandCanExecute);
                }
                return _exportCommand;
            }
        }

        private void ExportCommandExecute()
        {
            // Writes "Clientes Marketing.xls" into the folder the user picks; for example, a
            // folder of C:\Temp gives C:\Temp\Clientes Marketing.xls.
            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionExportNow, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                string fileName = "Clientes Marketing";
                DataSet dataSet = CreateDataSet(_customers);
                var fdb = new FolderBrowserDialog();
                if (fdb.ShowDialog() == DialogResult.OK)
                {
                    Utilities.exportToExcel(dataSet, fdb.SelectedPath + "\\" + fileName + ".xls");
                    MessageBoxPridaBex.Show(Localization.TextResources.InfoExportar, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private bool ExportCommandCanExecute()
        {
            return _customers.Count > 0;
        }

        /// <summary>
        /// Converts each customer row into a `CampaignClienteExportRow` and builds a single
        /// `DataTable` of string columns named after that type's properties. Returns null when
        /// there are no rows.
        /// </summary>
        public DataSet CreateDataSet<T>(List<T> list)
        {
            var exportCustomers = new List<CampaignClienteExportRow>();
            // The generic argument is cast back to `List<CampaignClienteRow>`, so only that list
            // type yields rows here.
            var tt = (list as List<CampaignClienteRow>);
            foreach (var row in tt)
            {
                var item = new CampaignClienteExportRow();
                item.ClienteNombre = row.ClienteNombre;
                // Null surnames, e-mails and mobiles become empty strings; the name is copied as
                // is.
                item.ClienteApellidos = string.IsNullOrEmpty(row.ClienteApellidos) ? string.Empty : row.ClienteApellidos;
                item.ClienteEmail = string.IsNullOrEmpty(row.ClienteEmail) ? string.Empty : row.ClienteEmail;
                item.ClienteMovil = string.IsNullOrEmpty(row.ClienteMovil) ? string.Empty : row.ClienteMovil; // Columna Telefono para el cliente
                
                exportCustomers.Add(item);
            }

            if (exportCustomers == null || exportCustomers.Count == 0)
                return null;

            //Get Properties Using Reflections
            PropertyInfo[] properties = exportCustomers[0].GetType().GetProperties();
            if (properties.Length == 0)
                return null;

            DataSet dataSet = new DataSet();
            DataTable dataTable = new DataTable();

            DataColumn[] column = new DataColumn[properties.Length];

            //Add Columns
            for (var i = 0; i < 4; i++)
            {
                // Column names come from the export row's property names, taken in the order
                // reflection returns them.
                column[i] = new DataColumn(properties[i].Name, typeof(string));
            }
            dataTable.Columns.AddRange(column);

            //Add Rows
            foreach (var exportCustomer in exportCustomers)
            {
                var row = dataTable.NewRow();
                //Get Properties Using Reflections
                PropertyInfo[] tempProperties = exportCustomer.GetType().GetProperties();
                for (var i = 0; i < 4; i++)
                {
                    // Values are read by reflection in the same property order as the columns, so
                    // each value lands under its matching column name.
                    row[i] = tempProperties[i].GetValue(exportCustomer, null);
                }

                dataTable.Rows.Add(row);
            }

            dataSet.Tables.Add(dataTable);

            return dataSet;
        }
        #endregion

        

        #region DeleteCustomerCommand

        public ICommand DeleteCustomerCommand
        {
            // Has no CanExecute check, so it is always enabled.
            get { return _deleteCustomerCommand ?? (_deleteCustomerCommand = new DelegateCommand(DeleteCustomerCommandExecute)); }
        }

        private void DeleteCustomerCommandExecute(object parameter)
        {
            Guid clienteID = Guid.Empty;
            
            try
            {
                // The parameter must be a Guid in text form. A null or unparseable parameter
                // throws, which is caught, and the command does nothing.
                clienteID = new Guid(parameter.ToString());
            }
            catch (Exception)
            {
                return;
            }

            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteClienteCampaign, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // Only the first row with a matching ClienteID is removed.
                for (int i = 0; i < _customers.Count; i++)
                {
                    if (_customers[i].ClienteID == clienteID)
                    {
                        _customers.RemoveAt(i);
                        break;
                    }
                }

                // `Refresh` is needed because the `List` raises no change events; the no-customers
                // message may now need to appear.
                _customersView.Dispatcher.Invoke(new MethodInvoker(() =>
                {
                    _customersView.Refresh();
                    OnPropertyChanged("MessageNoCustomersVisibility");
                }), DispatcherPriority.DataBind);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Takes the current selector's `Texto` and replaces every occurrence of each parameter
        /// name with its value's text, in parameter order, skipping null values. For example,
        /// "Compras &gt; X" with a parameter named X set to 5 becomes "Compras &gt; 5".
        /// </summary>
        private string GetParsedDescription()
        {
            string description;
            var selector = _selectorsView.CurrentItem as Selector;

            description = selector != null ? selector.Texto : string.Empty;

            if (!string.IsNullOrEmpty(description))
            {
                description = _parameters.Where(item => item.Valor != null).Aggregate(description, (current, item) => current.Replace(item.Nombre, item.Valor.ToString()));
            }

            return description;
        }

        /// <summary>
        /// Reparses parameters for the new selector, then re-raises the description and refreshes
        /// the parameter grid so both match the selection.
        /// </summary>
        void SelectorsViewCurrentChanged(object sender, EventArgs e)
        {
            var selector = _selectorsView.CurrentItem as Selector;
            ConvertTextRawToParamlist(selector != null ? selector.TextoRAW : string.Empty);
            OnPropertyChanged("SelectorDescription");
            this.Parameters.Refresh();
        }

        /// <summary>
        /// Reads placeholders of the form {name;description;type;value}, where each search starts
        /// just after the previous closing brace. The loop ends once no opening brace is found
        /// before the next closing brace.
        /// </summary>
        private void ConvertTextRawToParamlist(string rawSql)
        {
            _parameters.Clear();

            if (string.IsNullOrEmpty(rawSql))
                return;

            try
            {
                string restOfText = rawSql;
                int ini = 0, fin = 0;

                do
                {
                    ini = restOfText.IndexOf("{", fin + 1);
                    fin = restOfText.IndexOf("}", fin + 1);

                    if (ini >= fin)
                        break; // error, "{" es más grande, no encontró "}" con la búsqueda actual.

                    string parametro = restOfText.Substring(ini + 1, fin - ini - 1);
                    // Indexes 0 to 3 must all exist; a placeholder with fewer fields throws, and
                    // the catch then empties the list.
                    var parte1 = parametro.Split(';');
                    var p1 = parte1[0];
                    var p2 = parte1[1];
                    object val = "";

                    // int becomes Int32; money, decimal and float become double; nvarchar stays
                    // text; unknown types keep an empty string.
                    switch (parte1[2].ToLower())
                    {
                        case "int":
                            val = Convert.ToInt32(parte1[3]);
                            break;
                        case "money":
                            val = Convert.ToDouble(parte1[3]);
                            break;
                        case "decimal":
                            val = Convert.ToDouble(parte1[3]);
                            break;
                        case "float":
                            val = Convert.ToDouble(parte1[3]);
                            break;
                        case "nvarchar":
                            val = Convert.ToString(parte1[3]);
                            break;
                        case "datetime":
                            DateTime dt = DateTime.Now;
                            dt = dt.Date;
                            // The number is a day offset back from today at midnight; for example,
                            // "{F;Fecha;datetime;30}" gives today's date minus 30 days.
                            val = dt.AddDays(-Convert.ToInt32(parte1[3]));
                            break;
                        default:
                            break;
                    }
                    // The type is stored lower-cased and trimmed, and `ConvertTextRawToParamlist`
                    // passes it on in that form to `SelectorParametro`.
                    var param = new SelectorParameter(p1, p2, parte1[2].ToLower().Trim(), val);

                    // Editing a parameter's value raises `SelectorDescription`, so the substituted
                    // description stays current.
                    param.PropertyChanged += ItemPropertyChanged;
                    
                    _parameters.Add(param);
                }
                while (ini < fin);
            }
            catch
            {
                // Any parse failure empties the list rather than leaving a partial set of
                // parameters.
                _parameters.Clear();
            }
        }

        void ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("SelectorDescription");
        }

        /// <summary>
        /// Repeatedly takes the first "{" and first "}" and replaces the whole placeholder with its
        /// first ';' field. For example, "WHERE a &gt; {N;Num;int;5}" becomes "WHERE a &gt; N".
        /// Each pass removes one placeholder, so searching again from the start finds the next.
        /// </summary>
        public string ConvertRawToSql(string rawSql)
        {
            string sqlText = rawSql;
            int ini = 0, fin = 0;

            do
            {
                ini = sqlText.IndexOf("{");
                fin = sqlText.IndexOf("}");

                if (ini >= fin)
                    break; // error, "{" es más grande, no encontró "}" con la búsqueda actual.

                string substr = sqlText.Substring(ini + 1, fin - ini - 1);

                string pure_no_params = substr.Split(';')[0].ToString();
                sqlText = sqlText.Substring(0, ini) + pure_no_params + sqlText.Substring(fin + 1, sqlText.Length - fin - 1);
            }
            while (ini < fin);

            return sqlText;
        }

    }
}
