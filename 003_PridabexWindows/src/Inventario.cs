/*
 * Drives a product list window whose grid is bound to an ItemSelectorController; the code text box
 * pushes its text into that binding and refreshes the selector on Return or when it loses focus. A
 * mouse-up over the list shows the currency total of every listed item's Valor. Export copies the
 * list's ItemsSource into the list field, turns its default view into a DataSet with CreateDataSet
 * and writes it through Utilities.exportToExcel. Printing turns each product into a string-only
 * ProductoItemPrint row, appends a total row, and prints a code-built GridView through a paginator
 * sized to the printer's default page.
 */
namespace Pridabex.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Biz;
    using Windows.Controls;
    using Windows.Data;
    using Windows.Localization;
    using Windows.Source;
    using ixsaNex.Pridabex.Biz;
    using Controls;
    using Controls.PrintableListView;

    /// <summary>
    /// Interaction logic for Inventario.xaml
    /// </summary>
    public partial class Inventario
    {
        /// <summary>
        ///     The _item selector.
        /// </summary>
        private ItemSelectorController _itemSelector;

        /// <summary>
        /// The list.
        /// </summary>
        private List<ProductoItem> list = new List<ProductoItem>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="Inventario" /> class.
        /// </summary>
        public Inventario()
        {
            InitializeComponent();

            // The selector is built with all three flags true and all departments selected, and is
            // set as the grid's DataContext so bindings inside grdInventario read from it.
            _itemSelector = new ItemSelectorController(true, true, true) { IsAllDepartamentSelected = true };
            grdInventario.DataContext = _itemSelector;

            lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
            lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);

            // Return and loss of focus both write the code text into its binding source before the
            // selector refreshes, and the total label is only recalculated on mouse-up over the
            // list.
            this.txtCodigo.PreviewKeyDown += this.TxtCodigoPreviewKeyDown;
            lstInventario.MouseUp += LstInventarioMouseUp;

            txtCodigo.LostFocus += new RoutedEventHandler(TxtCodeLostFocus);

            // An empty Color returns here, so the colour resource below is only set up when a
            // colour is configured.
            if (Parameters.Default.Color == string.Empty)
            {
                return;
            }

            // The configured string is parsed into a brush under the TextColor resource key, so
            // elements that look up that key use it; a string BrushConverter cannot parse throws
            // here, in the constructor.
            BrushConverter conv = new BrushConverter();
            Resources["TextColor"] = conv.ConvertFromString(Parameters.Default.Color);
        }

        /// <summary>
        /// The lst inventario_ mouse up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void LstInventarioMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.txtValorTotal.Content = CalcularValorTotal();
        }

        /// <summary>
        /// The txt codigo_ preview key down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TxtCodigoPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Whitespace-only input is cleared, so the bound source receives an empty string
            // rather than spaces.
            if (string.IsNullOrEmpty(((TextBox)sender).Text.Trim()))
            {
                ((TextBox)sender).Text = string.Empty;
            }

            // UpdateSource writes the text into the bound property now, so the Refresh that
            // follows sees the value just typed rather than waiting for the binding's own update
            // trigger.
            var bindingExpression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }

            try
            {
                // When called from TxtCodeLostFocus, e is null, so the Return check is skipped;
                // only the trim and source update above take effect.
                if (e != null && e.Key == Key.Return)
                {
                    _itemSelector.Refresh();
                }
            }
            catch (Exception ex)
            {
                // A failing Refresh is reported in a message box instead of escaping the key
                // handler.
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The txt cliente lost focus.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TxtCodeLostFocus(object sender, RoutedEventArgs e)
        {
            // Calling the key handler with null arguments does only the trim and source update;
            // the Refresh here then runs on every focus loss, outside that handler's try/catch.
            TxtCodigoPreviewKeyDown(sender, null);
            _itemSelector.Refresh();
        }

        /// <summary>
        /// The calcular valor total.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string CalcularValorTotal()
        {
            // Items is the list's current view, and a null Valor counts as zero: values 10.50,
            // null and 4.25 give 14.75, which is returned as a current-culture currency string
            // through FormattingConverter with the "{0:C}" format.
            decimal sum = this.lstInventario.Items.Cast<ProductoItem>().Sum(item => item.Valor ?? 0m);
            FormattingConverter converterformatter = new FormattingConverter();
            return converterformatter.Convert(sum, null, "{0:C}", CultureInfo.CurrentCulture).ToString();
        }

        private void btnExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // ItemsSource is the underlying collection, so export takes every product and not
                // only those the view shows; CreateDataSet later casts the view's SourceCollection
                // back to List<ProductoItem>, which is why a List is stored here.
                this.list = this.lstInventario.ItemsSource.Cast<ProductoItem>().ToList();
                CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(this.list);
                DataSet dataSource = this.CreateDataSet(cv);

                // OverwritePrompt asks before an existing file is replaced, and the filter limits
                // the choice to .xls files.
                var saveFileDialogTicket = new System.Windows.Forms.SaveFileDialog();

                saveFileDialogTicket.OverwritePrompt = true;
                saveFileDialogTicket.DefaultExt = ".xls";

                saveFileDialogTicket.Filter = "Fichero Excel (*.xls)|*.xls";

                if (saveFileDialogTicket.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The success message appears only after the export returns; any exception
                        // from it shows ErrorExportar instead.
                        ixsaNex.Pridabex.Biz.Utilities.exportToExcel(dataSource, saveFileDialogTicket.FileName);

                        MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    catch (Exception)
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one DataTable with six string-typed columns from a ProductoItem built from each
        /// entry of the view's source list, and returns null when that list is empty or
        /// ProductoItem has no public properties; a SourceCollection that is not a
        /// List&lt;ProductoItem&gt; throws InvalidCastException at the cast.
        /// </summary>
        public DataSet CreateDataSet(CollectionView source)
        {
            var es = (List<ProductoItem>)source.SourceCollection;
            List<ProductoItem> products = new List<ProductoItem>();
            es.ForEach(p => {
                products.Add(new ProductoItem(p));
            });

            if (products == null || products.Count == 0)
            {
                return null;
            }

            if (products[0].GetType().GetProperties().Length == 0)
            {
                return null;
            }

            DataSet dataSet = new DataSet();
            var datatable = new DataTable();
            // Rows.Add maps values by position, so the object array below must keep this column
            // order: ProductoID, then Nombre into Producto, Pvp, Coste into Costo, Stock and
            // Valor.
            var coloumns = new DataColumn[] {
                new DataColumn("ProductoID", typeof(string)),
                new DataColumn("Producto", typeof(string)),
                new DataColumn("PVP", typeof(string)),
                new DataColumn("Costo", typeof(string)),
                new DataColumn("Stock", typeof(string)),
                new DataColumn("Valor", typeof(string)),
            };
            datatable.Columns.AddRange(coloumns);
            foreach (var product in products)
             {
                 datatable.Rows.Add(new object[] {
                     product.ProductoID,
                     product.Nombre,
                     product.Pvp,
                     product.Coste,
                     product.Stock,
                     product.Valor,
                 });
            }
            dataSet.Tables.Add(datatable);
            return dataSet;
        }

        /// <summary>
        /// The btn print_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBoxPridaBex.Show(TextResources.PrintList, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // The total sums Valor over the displayed Items with null as zero, while the
                // printed rows come from ItemsSource.
                decimal sum = this.lstInventario.Items.Cast<ProductoItem>().Sum(item => item.Valor ?? 0m);

                // Each product becomes a row of strings; a non-null Coste or Valor is formatted as
                // current-culture currency, and a null one falls back to formatting the string
                // "0", which a string ignores the C specifier for, giving plain "0".
                List<ProductoItemPrint> productoItemPrint = this.lstInventario.ItemsSource.Cast<ProductoItem>().ToList().Select(p =>
                 {
                     var itemPrint = new ProductoItemPrint()
                     {
                         Nombre = p.Nombre,
                         PVP = p.Pvp.ToString() != null ? string.Format("{0:C}", p.Pvp) : string.Format("{0:C}", "0"),
                         Costo = p.Coste != null ? string.Format("{0:C}", p.Coste) : string.Format("{0:C}", "0"),
                         Stock = p.Stock.ToString(),
                         Valor = p.Valor != null ? string.Format("{0:C}", p.Valor) : string.Format("{0:C}", "0"),
                     };
                     return itemPrint;
                 }).ToList();

                // The closing row carries the label in the Producto column and the summed total in
                // Valor; Stock stays null, so that cell prints blank.
                productoItemPrint.Add(new ProductoItemPrint() { Nombre = "VALOR TOTAL ALMACEN", PVP = string.Empty, Costo = string.Empty, Valor = sum.ToString("C") });

                // The print grid is built in code: Producto binds directly, and the four numeric
                // columns use getDataTemplate to right-align, for a total width of 355 + 4 × 100 =
                // 755.
                var lv = new PrintListView { printListView = { ItemsSource = (CollectionView)CollectionViewSource.GetDefaultView(productoItemPrint) } };
                var gvw = new GridView();
                gvw.Columns.Add(new GridViewColumn { Header = "Producto", Width = 355, DisplayMemberBinding = new Binding("Nombre") });
                gvw.Columns.Add(new GridViewColumn { Header = "Pvp", Width = 100, CellTemplate = getDataTemplate("PVP") });
                gvw.Columns.Add(new GridViewColumn { Header = "Costes", Width = 100, CellTemplate = getDataTemplate("Costo") });
                gvw.Columns.Add(new GridViewColumn { Header = "Stock", Width = 100, CellTemplate = getDataTemplate("Stock") });
                gvw.Columns.Add(new GridViewColumn { Header = "Valor", Width = 100, CellTemplate = getDataTemplate("Valor") });
                lv.printListView.ReportBody = gvw;

                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    // The page size is read from the queue's default ticket and truncated to whole
                    // units, and the same media size is copied onto the dialog's ticket so the
                    // paginator and the print job use one page size.
                    var size = new Size((int)printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize.Width.Value, (int)printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize.Height.Value);
                    printDialog.PrintTicket.PageMediaSize = printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize;

                    // The paginator receives the print list, a uniform margin of 5 and that page
                    // size.
                    var paginator = new DocumentPaginatorExtention(lv.printListView, new Thickness(5), size);
                    try
                    {
                        // The job is named "Listado", and any failure during printing shows
                        // ErrorPrintList.
                        printDialog.PrintDocument(paginator, "Listado");
                    }
                    catch
                    {
                        MessageBoxPridaBex.Show(TextResources.ErrorPrintList, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// The get data template.
        /// </summary>
        /// <param name="field">
        /// The field.
        /// </param>
        /// <returns>
        /// The <see cref="DataTemplate"/>.
        /// </returns>
        private static DataTemplate getDataTemplate(string field)
        {

            // Builds the cell template in code: a TextBlock whose Text binds to the property named
            // by field on the row item, aligned right. The name must match a ProductoItemPrint
            // property; a wrong name gives an empty cell through a WPF binding error, not an
            // exception.
            var cellTemplate = new DataTemplate();
            var binding = new Binding { Path = new PropertyPath(field) };
            var textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetBinding(TextBlock.TextProperty, binding);
            textBlock.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            cellTemplate.VisualTree = textBlock;
            return cellTemplate;
        }

        /// <summary>
        /// All members are strings, so the currency text formatted earlier prints unchanged; the
        /// property names are the binding paths used by the print columns.
        /// </summary>
        private class ProductoItemPrint
        {
            public string Nombre { get; set; }

            public string PVP { get; set; }

            public string Costo { get; set; }

            public string Stock { get; set; }

            public string Valor { get; set; }
        }
    }
}
