/*
 * Previews a FlowDocument in a viewer and, when accepted, prints it through a PimpedPaginator that
 * draws a company header and a page-number footer on every page. The constructors only set the
 * document. btnAceptar_Click builds the pagination Definition and passes DoHeader and DoFooter to
 * it as drawing callbacks. Failed print jobs reopen the print dialog. Other errors show a message
 * and close the window with DialogResult false.
 */
using System;
using System.Globalization;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for VistaPreliminarImpresion.xaml
    /// </summary>
    public partial class VistaPreliminarImpresion : Window
    {
        /// <summary>
        /// Kept as passed in; printing reads docViewer.Document, which the constructor sets to this
        /// same instance.
        /// </summary>
        FlowDocument body;
        /// <summary>
        /// Rebuilt each time the print dialog is accepted, so every print attempt starts from fresh
        /// settings.
        /// </summary>
        Pridabex.Windows.Source.PimpedPaginator.Definition _definition;
        /// <summary>
        /// Used both as the uppercase heading in DoHeader and as the print job description in
        /// PrintDocument.
        /// </summary>
        private string titulo;

        public VistaPreliminarImpresion(){
            this.InitializeComponent();
        }

        internal VistaPreliminarImpresion(FlowDocument body, string titulo) : this()
        {
            this.body = body;
            this.titulo = titulo;

            this.docViewer.Document = body;

        }

        /// <summary>
        /// Shows a document given as FlowDocument XAML, as the print templates produce it.
        /// </summary>
        internal VistaPreliminarImpresion(string body, string titulo)
            : this((FlowDocument)System.Windows.Markup.XamlReader.Parse(body), titulo)
        {
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e){
            try{
                PrintDialog printDialog = new PrintDialog();
                // Portrait is only preset before the dialog opens; the user can still change it
                // there.
                printDialog.PrintTicket.PageOrientation = PageOrientation.Portrait;
                bool tryAgain = false;
                // A failure inside PrintDocument sets tryAgain and shows the dialog again.
                // Cancelling the dialog leaves tryAgain false, which ends the loop and still
                // reaches DialogResult = true.
                do
                {
                    tryAgain = false;

                    if (printDialog.ShowDialog() == true)
                    {
                        FlowDocument document = this.docViewer.Document;

                        _definition = new Pridabex.Windows.Source.PimpedPaginator.Definition();
                        _definition.Margins = new Thickness(20);

                        _definition.RepeatTableHeaders = true;
                        // 150 leaves space below the header frame, which DoHeader draws down to
                        // y=100.
                        _definition.HeaderHeight = 150;
                        // The paginator calls these delegates with a drawing context, the area
                        // bounds and the page number.
                        _definition.Header = new Pridabex.Windows.Source.PimpedPaginator.DrawHeaderFooter(this.DoHeader);
                        _definition.FooterHeight = 10;
                        _definition.Footer = new Pridabex.Windows.Source.PimpedPaginator.DrawHeaderFooter(this.DoFooter);

                        DocumentPaginator paginator = new Pridabex.Windows.Source.PimpedPaginator(document, _definition);

                        try
                        {
                            printDialog.PrintDocument(paginator, titulo);
                        }
                        catch (Exception)
                        {
                            tryAgain = true;
                        }
                    }
                }
                while (tryAgain) ;
            }
            catch (System.Exception ex){
                ShowSendMsgError(ex.Message, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            this.DialogResult = true;

        }

        /// <summary>
        /// Draws a frame from x=10 to bounds.Width and from y=5 to y=100. The title is drawn inside
        /// it in 16-point bold condensed type, followed by the company data in 12-point type.
        /// </summary>
        public void DoHeader(DrawingContext context, Rect bounds, int pageNr)
        {
            Brush brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

            Pen pen = new Pen(brush, 1);

            Typeface typefaceEntidad = new Typeface("Tahoma");
            Typeface typefaceTitulo = new Typeface(new FontFamily("Tahoma"), FontStyles.Normal, FontWeights.ExtraBold, FontStretches.Condensed);

            context.DrawLine(pen, new Point(10, 5), new Point(bounds.Width, 5));
            context.DrawText(new FormattedText(titulo.ToUpper(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceTitulo, 16, brush), new Point(15, 5));

            // Fetched on every call, so the company record is read once per printed page.
            ixsaNex.Pridabex.Data.Entities.EmpresaRow row = Service.Sistema.GetEmpresa();

            context.DrawLine(pen, new Point(10, 100), new Point(bounds.Width, 100));
            context.DrawLine(pen, new Point(10, 5), new Point(10, 100));
            context.DrawLine(pen, new Point(bounds.Width, 5), new Point(bounds.Width, 100));

            // Rows are placed every 15 units from y=25 to y=85, with labels at x=15 and values at
            // x=105.
            context.DrawText(new FormattedText(row.Nombre, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(15, 25));
            context.DrawText(new FormattedText("DIRECCIÓN:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(15, 40));
            context.DrawText(new FormattedText(row.Direccion, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(105, 40));

            context.DrawText(new FormattedText("POBLACIÓN:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(15, 55));
            context.DrawText(new FormattedText(row.Poblacion + ", " + row.Ciudad + " C.P.:" + row.Cp, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(105, 55));
                                                
            context.DrawText(new FormattedText("C.I.F:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(15, 70));
            context.DrawText(new FormattedText(row.Cif, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(105, 70));

            context.DrawText(new FormattedText("TELÉFONO:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(15, 85));
            context.DrawText(new FormattedText(row.Telefono, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(105, 85));

            // Date and time go in a right-hand column at x=400 and x=505. They are read at draw
            // time, so pages printed across a minute boundary can show different times.
            context.DrawText(new FormattedText("FECHA:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(400, 70));
            context.DrawText(new FormattedText(System.DateTime.Now.ToShortDateString().ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(505, 70));

            context.DrawText(new FormattedText("HORA:", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(400, 85));
            context.DrawText(new FormattedText(System.DateTime.Now.ToShortTimeString().ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceEntidad, 12, brush), new Point(505, 85));            
        }

        public void DoFooter(DrawingContext context, Rect bounds, int pageNr){
            Brush brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

            Typeface typefaceTexto = new Typeface("Tahoma");
            
            // pageNr is zero-based, so the first page receives 0 and prints "Página Nº 1". The
            // text starts 75 units left of the right edge.
            context.DrawText(                        
                new FormattedText(string.Format("Página Nº {0}", pageNr + 1), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typefaceTexto, 12, brush),
                 new Point(bounds.Width - 75, 30));
        }

        /// <summary>
        /// Muestra un mensaje de error y cierra la ventana sin aceptar
        /// </summary>
        private void ShowSendMsgError(string message, System.Windows.Forms.MessageBoxIcon icon)
        {
            MessageBoxPridaBex.Show(message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, icon);
            // Blocks the UI thread for 300 ms after the message box closes, before DialogResult
            // false closes the window.
            System.Threading.Thread.Sleep(300);

            DialogResult = false;
        }
    }
}
