/*
 * Lets the user pick a listado (a table), choose some or all of its columns, and write them to a
 * .xls or .csv file in a chosen folder. The constructor fills the listado list, shows the saved
 * export folder and loads listado 1's columns, and only then creates _propertiesList. Column
 * choice is tracked two ways: _propertiesList mirrors the list box selection on each change, while
 * SelectAll builds _properties directly and sets _selectAll so ExportNow uses that list as is.
 * ExportNow then asks Service.Centro.DataExport for a DataSet and hands it to the Excel or CSV
 * writer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for ExportarDatos.xaml
    /// </summary>
    public partial class ExportarDatos : Page
    {
        /// <summary>
        /// Column table names in selection order, rebuilt by LstPropiedadesSelectionChanged;
        /// ExportNow refuses to export while it is empty.
        /// </summary>
        private readonly IList<string> _propertiesList;
        /// <summary>
        /// Listado whose columns the constructor shows first.
        /// </summary>
        private int _listadoID = 1;
        /// <summary>
        /// Comma-separated column list sent to DataExport, built either by SelectAll or by
        /// ExportNow.
        /// </summary>
        private string _properties = string.Empty;
        /// <summary>
        /// True after SelectAll so ExportNow keeps the list SelectAll built; cleared by UnSelectAll
        /// and UpdateSelectAll.
        /// </summary>
        private bool _selectAll = false;
        /// <summary>
        /// When false, UnSelectAll does nothing; UpdateSelectAll clears it and SelectAll and
        /// UnSelectAll set it again.
        /// </summary>
        private bool _unselectAll = true;
        /// <summary>
        /// Table of the selected listado, used both for DataExport and as the output file name.
        /// </summary>
        private string _tableName;


        public ExportarDatos()
        {
            InitializeComponent();

            RefreshListados();

            InitData();

            RefreshListadoPropiedad(_listadoID);

            // Created after the calls above, so any selection handler they trigger sees it null,
            // which the null checks in LstPropiedadesSelectionChanged guard against.
            _propertiesList = new List<string>();
        }

        private void RefreshListados()
        {
            lstListados.ItemsSource = Service.Centro.GetListados();
            // _tableName is set only in LstListadosSelectionChanged, so it stays null until a
            // listado selection is handled.
            lstListados.SelectedIndex = 0;
        }

        private void RefreshListadoPropiedad(int listadoID)
        {
            //Cargamos propiedades del Listado
            List<ListadoPropiedadRow> listado = Service.Centro.GetListadoPropiedadByListado(listadoID);

            //Añadimos campos que no están en la BD
            listado.Add(new ListadoPropiedadRow { ListadoID = 1, ListadoPropiedadID = 56, NombrePropiedadMostrar = "cp", NombrePropiedadTabla = "cp" });
            // Both extra columns are appended whatever listadoID is, each tagged ListadoID 1; only
            // NombrePropiedadTabla ("cp", "recomendadoPor") reaches the export.
            listado.Add(new ListadoPropiedadRow { ListadoID = 1, ListadoPropiedadID = 57, NombrePropiedadMostrar = "recomendado", NombrePropiedadTabla = "recomendadoPor" });

            //Mostramos Listado
            lstPropiedades.ItemsSource = listado;
            // Starts the reloaded list with nothing selected.
            lstPropiedades.SelectedItem = null;
        }

        private void RutaClick(object sender, EventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling leaves the saved folder, the text box and the export button unchanged.
            if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Kept in the settings object so InitData can show it when the page is next built.
            Pridabex.Windows.Parameters.Default.PathExport = folder.SelectedPath;

            txtRuta.Text = Pridabex.Windows.Parameters.Default.PathExport;
            btnExportNow.IsEnabled = true;
        }

        /// <summary>
        /// Checks run in order: a folder must be set, at least one column chosen, the export
        /// confirmed, and an existing file's overwrite confirmed; each failed check shows its
        /// message and stops.
        /// </summary>
        private void ExportNow(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Pridabex.Windows.Parameters.Default.PathExport))
            {
                if (_propertiesList.Count > 0)
                {
                    if (MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {
                        // The file name is the table name plus .xls or .csv depending on rbtExcel,
                        // e.g. table T exported as CSV becomes T.csv in the chosen folder.
                        if (File.Exists(Pridabex.Windows.Parameters.Default.PathExport + "/" + _tableName + (rbtExcel.IsChecked == true ? ".xls" : ".csv")))
                        {
                            if (MessageBoxPridaBex.Show(string.Format("Ya existe el fichero {0}. Si continua se van a sobreescribir los datos. ¿Esta seguro?", string.Format("{0}{1}", _tableName, (rbtExcel.IsChecked == true ? ".xls" : ".csv"))), "Pridabex", MessageBoxButtons.YesNo,
                                                  MessageBoxIcon.Question) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }


                        // Without Select All, the list is rebuilt from _propertiesList in
                        // selection order with no spaces, e.g. [nombre, cp] becomes "nombre,cp";
                        // with Select All, the ", "-separated list from SelectAll is used
                        // unchanged.
                        if (!_selectAll)
                        {
                            if (_properties != string.Empty)
                                _properties = string.Empty;

                            int i = 1;
                            foreach (var p in _propertiesList)
                            {
                                if (i < _propertiesList.Count)
                                {
                                    _properties = _properties + p + ",";
                                }
                                else
                                {
                                    _properties += p;
                                }
                                i++;
                            }
                        }


                        // DataExport receives the table and column list; its result goes to the
                        // writer chosen by rbtExcel.
                        DataSet export = Service.Centro.DataExport(_tableName, _properties);

                        try
                        {
                            if (rbtExcel.IsChecked == true)
                                ixsaNex.Pridabex.Biz.Utilities.exportToExcel(export, Pridabex.Windows.Parameters.Default.PathExport + @"\" + _tableName + ".xls");
                            else
                                ixsaNex.Pridabex.Biz.Utilities.exportToCSV(export, Pridabex.Windows.Parameters.Default.PathExport + @"\" + _tableName + ".csv");

                            MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                        catch (IOException)
                        {
                            // An IOException and any other exception both report the export path
                            // error.
                            MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        }
                        catch (Exception)
                        {
                            MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        }
                    }
                }
                else
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorNoSeleccionExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.NoRutaExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        private void InitData()
        {
            txtRuta.Text = Pridabex.Windows.Parameters.Default.PathExport;
            // The export button stays disabled until a folder is known, from settings here or from
            // RutaClick.
            btnExportNow.IsEnabled = (Pridabex.Windows.Parameters.Default.PathExport == string.Empty) ? false : true;
        }

        /// <summary>
        /// Switching table unchecks Select All, then reads the new listado's ID and table name and
        /// reloads its columns.
        /// </summary>
        private void LstListadosSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Al cambiar la selección de tabla, desmarcar Seleccionar Todo
            cbSelectAll.IsChecked = false;

            //Obtenemos Id del listado y nombre de la tabla
            Type t = lstListados.SelectedItem.GetType();
            PropertyInfo[] pi = t.GetProperties();
            // The ID and table name are taken by position from the array GetProperties returns for
            // the item's type, index 0 and index 2; the ID is parsed through its string form, so
            // an ID of 7 yields 7.
            int listadoID = Convert.ToInt32(pi[0].GetValue(lstListados.SelectedItem, null).ToString());

            _tableName = pi[2].GetValue(lstListados.SelectedItem, null).ToString();

            RefreshListadoPropiedad(listadoID);
        }

        /// <summary>
        /// Selects every column and builds _properties as names joined by ", ", e.g. items cp and
        /// nombre give "cp, nombre"; the last name gets no separator.
        /// </summary>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            _properties = string.Empty;
            for (int i = 0; i < lstPropiedades.Items.Count; i++)
            {
                lstPropiedades.SelectedItems.Add(lstPropiedades.Items[i]);
                _properties += i < (lstPropiedades.Items.Count - 1) ? ((ListadoPropiedadRow)lstPropiedades.SelectedItems[i]).NombrePropiedadTabla + ", " : ((ListadoPropiedadRow)lstPropiedades.SelectedItems[i]).NombrePropiedadTabla;
            }

            // _selectAll makes ExportNow keep this list instead of rebuilding it; _unselectAll
            // re-arms UnSelectAll.
            _selectAll = true;
            _unselectAll = true;
        }

        private void UnSelectAll(object sender, RoutedEventArgs e)
        {
            // Skipped after UpdateSelectAll, so a manual selection survives the uncheck that
            // follows it.
            if (!_unselectAll) return;

            try
            {
                // Removes the first selected item once per listed item; when fewer are selected
                // than listed, RemoveAt(0) on the emptied selection throws and the empty catch
                // ends the loop.
                foreach (var item in lstPropiedades.Items)
                {
                    lstPropiedades.SelectedItems.RemoveAt(0);
                }
            }
            catch (Exception) { }

            _properties = string.Empty;
            _selectAll = false;
            _unselectAll = true;
        }

        /// <summary>
        /// Rebuilds _propertiesList from scratch on each selection change, keeping SelectedItems
        /// order and skipping duplicate table names.
        /// </summary>
        private void LstPropiedadesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_propertiesList != null && _propertiesList.Count > 0)
            {
                _propertiesList.Clear();
            }
            var selectedItems = lstPropiedades.SelectedItems;
            var query = from listado1 in selectedItems.Cast<object>()
                        select (ListadoPropiedadRow)listado1;
            foreach (var p in query)
            {
                try
                {
                    if (_propertiesList != null && !_propertiesList.Contains(p.NombrePropiedadTabla))
                    {
                        _propertiesList.Add(p.NombrePropiedadTabla);
                    }
                }
                catch (Exception) { }
            }
        }


        /// <summary>
        /// Unchecks Select All after first clearing _unselectAll, so UnSelectAll leaves the user's
        /// selection alone, and clears _selectAll so ExportNow rebuilds the list from
        /// _propertiesList.
        /// </summary>
        private void UpdateSelectAll(bool selected)
        {
            _unselectAll = false;
            _selectAll = false;
            cbSelectAll.IsChecked = selected;
        }

        /// <summary>
        /// Any mouse-up on the column list counts as a manual selection and drops Select All mode.
        /// </summary>
        private void LstPropiedadesMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UpdateSelectAll(false);
        }
    }
}
