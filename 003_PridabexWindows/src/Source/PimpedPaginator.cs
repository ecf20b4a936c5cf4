using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Prints a FlowDocument in pages with margins, and with a header and a footer drawn by the
    /// Definition's delegates in the space HeaderHeight and FooterHeight keep free. The document is
    /// copied first, so the one shown on screen keeps its layout.
    /// </summary>
    public class PimpedPaginator : DocumentPaginator
    {
        /// <summary>
        /// Draws a header or footer in bounds (origin at its top left). pageNr counts from 1.
        /// </summary>
        public delegate void DrawHeaderFooter(DrawingContext context, Rect bounds, int pageNr);

        public class Definition
        {
            /// <summary>
            /// A4 in device-independent units (1/96 inch).
            /// </summary>
            public Size PageSize { get; set; } = new Size(793.7, 1122.5);

            public Thickness Margins { get; set; }

            public double HeaderHeight { get; set; }

            public double FooterHeight { get; set; }

            public DrawHeaderFooter Header { get; set; }

            public DrawHeaderFooter Footer { get; set; }

            /// <summary>
            /// A page that starts inside a table, past its first row, shows that row again on top.
            /// </summary>
            public bool RepeatTableHeaders { get; set; }

            internal Size ContentSize
            {
                get
                {
                    return new Size(
                        System.Math.Max(1, PageSize.Width - Margins.Left - Margins.Right),
                        System.Math.Max(1, PageSize.Height - Margins.Top - Margins.Bottom - HeaderHeight - FooterHeight));
                }
            }
        }

        private readonly Definition _definition;
        private readonly DocumentPaginator _paginator;
        private readonly double _altoCabeceras;

        public PimpedPaginator(FlowDocument document, Definition definition)
        {
            _definition = definition;
            var copy = (FlowDocument)XamlReader.Parse(XamlWriter.Save(document));
            copy.PagePadding = new Thickness(0);
            copy.ColumnWidth = double.PositiveInfinity;
            _paginator = ((IDocumentPaginatorSource)copy).DocumentPaginator;
            // The body keeps free on top the height of the tallest first row of a table.
            if (_definition.RepeatTableHeaders)
                foreach (Table tabla in Tablas(copy))
                    _altoCabeceras = System.Math.Max(_altoCabeceras, Alto(Cabecera(tabla)));
            _paginator.PageSize = BodySize;
        }

        private Size BodySize
        {
            get { return new Size(_definition.ContentSize.Width, System.Math.Max(1, _definition.ContentSize.Height - _altoCabeceras)); }
        }

        /// <summary>
        /// The header is drawn before the body is laid out, because its delegate may still change
        /// HeaderHeight.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber)
        {
            var page = new ContainerVisual();
            double width = _definition.ContentSize.Width;

            if (_definition.Header != null)
                page.Children.Add(Draw(_definition.Header, _definition.Margins.Top, _definition.HeaderHeight, width, pageNumber));

            if (_paginator.PageSize != BodySize)
                _paginator.PageSize = BodySize;

            DocumentPage pagina = _paginator.GetPage(pageNumber);
            Table seguida = _altoCabeceras > 0 ? TablaSeguida(pagina) : null;
            double arriba = _definition.Margins.Top + _definition.HeaderHeight;
            if (seguida != null)
            {
                page.Children.Add(new ContainerVisual { Transform = new TranslateTransform(_definition.Margins.Left, arriba), Children = { Cabecera(seguida) } });
                arriba += _altoCabeceras;
            }
            var body = new ContainerVisual { Transform = new TranslateTransform(_definition.Margins.Left, arriba) };
            body.Children.Add(pagina.Visual);
            page.Children.Add(body);

            if (_definition.Footer != null)
            {
                double top = _definition.PageSize.Height - _definition.Margins.Bottom - _definition.FooterHeight;
                page.Children.Add(Draw(_definition.Footer, top, _definition.FooterHeight, width, pageNumber));
            }

            return new DocumentPage(page, _definition.PageSize, new Rect(_definition.PageSize), new Rect(_definition.PageSize));
        }

        private DrawingVisual Draw(DrawHeaderFooter draw, double top, double height, double width, int pageNumber)
        {
            var visual = new DrawingVisual { Transform = new TranslateTransform(_definition.Margins.Left, top) };
            using (DrawingContext context = visual.RenderOpen())
            {
                draw(context, new Rect(0, 0, width, height), pageNumber + 1);
            }
            return visual;
        }

        /// <summary>
        /// How far down a laid out page reaches. The page itself covers its whole size, so only its
        /// children are measured.
        /// </summary>
        private static double Alto(Visual page)
        {
            double alto = 0;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(page); i++)
                alto = System.Math.Max(alto, VisualTreeHelper.GetDescendantBounds((Visual)VisualTreeHelper.GetChild(page, i)).Bottom);
            return alto;
        }

        private static IEnumerable<Table> Tablas(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var tabla = child as Table;
                if (tabla != null && tabla.RowGroups.Count > 0 && tabla.RowGroups[0].Rows.Count > 0)
                    yield return tabla;
                if (child is DependencyObject)
                    foreach (Table dentro in Tablas((DependencyObject)child))
                        yield return dentro;
            }
        }

        /// <summary>
        /// The table the page starts in, past its first row; null when it starts elsewhere.
        /// </summary>
        private Table TablaSeguida(DocumentPage pagina)
        {
            var inicio = ((DynamicDocumentPaginator)_paginator).GetPagePosition(pagina) as TextPointer;
            for (var element = (inicio == null ? null : inicio.Parent) as TextElement; element != null; element = element.Parent as TextElement)
            {
                var tabla = element as Table;
                if (tabla != null && tabla.RowGroups.Count > 0 && tabla.RowGroups[0].Rows.Count > 0 &&
                    inicio.CompareTo(tabla.RowGroups[0].Rows[0].ElementEnd) >= 0)
                    return tabla;
            }
            return null;
        }

        /// <summary>
        /// The table's first row alone, in a table with the same columns, laid out at the body's
        /// width with the fonts it has in the document.
        /// </summary>
        private Visual Cabecera(Table tabla)
        {
            TableRow fila = tabla.RowGroups[0].Rows[0];
            var copia = new Table { CellSpacing = tabla.CellSpacing, Margin = new Thickness(0), FontFamily = fila.FontFamily, FontSize = fila.FontSize, FontStyle = fila.FontStyle, FontWeight = fila.FontWeight, Foreground = fila.Foreground };
            foreach (TableColumn column in tabla.Columns)
                copia.Columns.Add(new TableColumn { Width = column.Width, Background = column.Background });
            copia.RowGroups.Add(new TableRowGroup { Rows = { (TableRow)XamlReader.Parse(XamlWriter.Save(fila)) } });
            var document = new FlowDocument(copia) { PagePadding = new Thickness(0), ColumnWidth = double.PositiveInfinity };
            DocumentPaginator paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            paginator.PageSize = BodySize;
            return paginator.GetPage(0).Visual;
        }

        public override bool IsPageCountValid => _paginator.IsPageCountValid;

        public override int PageCount => _paginator.PageCount;

        public override Size PageSize
        {
            get { return _definition.PageSize; }
            set
            {
                _definition.PageSize = value;
                _paginator.PageSize = BodySize;
            }
        }

        public override IDocumentPaginatorSource Source => null;
    }
}
