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

        public PimpedPaginator(FlowDocument document, Definition definition)
        {
            _definition = definition;
            var copy = (FlowDocument)XamlReader.Parse(XamlWriter.Save(document));
            copy.PagePadding = new Thickness(0);
            copy.ColumnWidth = double.PositiveInfinity;
            _paginator = ((IDocumentPaginatorSource)copy).DocumentPaginator;
            _paginator.PageSize = _definition.ContentSize;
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

            if (_paginator.PageSize != _definition.ContentSize)
                _paginator.PageSize = _definition.ContentSize;

            var body = new ContainerVisual { Transform = new TranslateTransform(_definition.Margins.Left, _definition.Margins.Top + _definition.HeaderHeight) };
            body.Children.Add(_paginator.GetPage(pageNumber).Visual);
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

        public override bool IsPageCountValid => _paginator.IsPageCountValid;

        public override int PageCount => _paginator.PageCount;

        public override Size PageSize
        {
            get { return _definition.PageSize; }
            set
            {
                _definition.PageSize = value;
                _paginator.PageSize = _definition.ContentSize;
            }
        }

        public override IDocumentPaginatorSource Source => null;
    }
}
