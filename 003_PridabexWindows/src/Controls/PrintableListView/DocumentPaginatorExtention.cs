using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pridabex.Windows.Controls.PrintableListView
{
    /// <summary>
    /// Cuts a PrintableListView into pages of the given size less the margin. The list is laid out
    /// once at the printable width, and each page shows the rows that fit whole on it; the column
    /// headers print on the first page.
    /// </summary>
    public class DocumentPaginatorExtention : DocumentPaginator
    {
        private readonly PrintableListView _listView;
        private readonly Thickness _margin;
        private readonly List<double> _pageStarts = new List<double>();
        private Size _pageSize;

        public DocumentPaginatorExtention(PrintableListView listView, Thickness margin, Size pageSize)
        {
            _listView = listView;
            _margin = margin;
            _pageSize = pageSize;
            Paginate();
        }

        private Size ContentSize
        {
            get { return new Size(Math.Max(0, _pageSize.Width - _margin.Left - _margin.Right), Math.Max(0, _pageSize.Height - _margin.Top - _margin.Bottom)); }
        }

        /// <summary>
        /// A page starts at the top of the first row that would not fit whole on the page before.
        /// A row taller than a page is cut.
        /// </summary>
        private void Paginate()
        {
            _listView.Measure(new Size(ContentSize.Width, double.PositiveInfinity));
            _listView.Arrange(new Rect(new Point(0, 0), new Size(ContentSize.Width, _listView.DesiredSize.Height)));
            _listView.UpdateLayout();

            _pageStarts.Clear();
            _pageStarts.Add(0);
            double pageStart = 0;
            for (int i = 0; i < _listView.Items.Count; i++)
            {
                var row = _listView.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (row == null)
                    continue;

                double top = row.TransformToAncestor(_listView).Transform(new Point(0, 0)).Y;
                if (top + row.ActualHeight - pageStart > ContentSize.Height && top > pageStart)
                {
                    pageStart = top;
                    _pageStarts.Add(pageStart);
                }
            }
            _pageStarts.Add(Math.Max(pageStart, _listView.ActualHeight));
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            double top = _pageStarts[pageNumber];
            double height = Math.Min(_pageStarts[pageNumber + 1] - top, ContentSize.Height);

            var brush = new VisualBrush(_listView)
            {
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(0, top, ContentSize.Width, height),
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top
            };

            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(brush, null, new Rect(_margin.Left, _margin.Top, ContentSize.Width, height));
            }

            return new DocumentPage(visual, _pageSize, new Rect(_pageSize), new Rect(new Point(_margin.Left, _margin.Top), ContentSize));
        }

        public override bool IsPageCountValid => true;

        public override int PageCount => _pageStarts.Count - 1;

        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                Paginate();
            }
        }

        public override IDocumentPaginatorSource Source => null;
    }
}
