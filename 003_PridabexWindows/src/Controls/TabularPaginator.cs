/*
 * Splits a list of sales report items into fixed-size WPF pages for printing or preview. Setting
 * the page size works out how many rows fit on a page, and that number drives both the page count
 * and each page's first row. GetPage builds a PageElement for the requested page, lays it out at
 * page size and wraps it in a DocumentPage. PageElement draws a title, a three-column header, a
 * rule and then the rows, reading each item as a VentasInforme.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Controls
{
    public class TabularPaginator : DocumentPaginator
    {
        private readonly bool _Format;
        private readonly List<object> _Listado;
        private readonly string _Title;
        private Size _PageSize;
        private int _RowsPerPage;

        /// <summary>
        /// PageSize is set through the property rather than the field, so _RowsPerPage is computed
        /// before PageCount or GetPage use it.
        /// </summary>
        public TabularPaginator(List<object> list, string title, bool format, Size pageSize)
        {
            _Listado = list;
            PageSize = pageSize;
            _Title = title;
            _Format = format;
        }

        #region Overrides

        public override bool IsPageCountValid => true;

        public override Size PageSize
        {
            get { return _PageSize; }
            set
            {
                _PageSize = value;
                // Rows per page are recomputed on every size change, which keeps PageCount and
                // page start rows in step with the current height.
                _RowsPerPage = PageElement.RowsPerPage(PageSize.Height);
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }

        /// <summary>
        /// Rounds up so a partial last page is counted. For example, 100 items at 38 rows per page
        /// gives 2.63, which becomes 3 pages. An empty list gives 0 pages.
        /// </summary>
        public override int PageCount => (int)Math.Ceiling(_Listado.Count / (double)_RowsPerPage);

        public override DocumentPage GetPage(int pageNumber)
        {
            // The first row is rows-per-page times the zero-based page number, so page 2 at 38
            // rows starts at item 76.
            var page = new PageElement(_RowsPerPage * pageNumber, _Title, _Format, _Listado) { Width = PageSize.Width, Height = PageSize.Height };
            // Measure and Arrange give the element a laid-out size, since it sits in no visual
            // tree before it is wrapped.
            page.Measure(PageSize);
            page.Arrange(new Rect(new Point(0, 0), PageSize));
            return new DocumentPage(page);
        }

        #endregion Overrides
    }

    public class PageElement : System.Windows.Controls.UserControl
    {
        private const int PageMargin = 35;
        private const int HeaderHeight = 25;
        private const int LineHeight = 25;
        private const int ColumnWidth = 180;
        private readonly int _CurrentRow;
        private readonly bool _Format;
        private readonly List<object> _Listado;
        private readonly int _Rows;
        private readonly string _Title;

        public PageElement(int currentRow, string title, bool format, List<object> list)
        {
            Margin = new Thickness(35);
            _CurrentRow = currentRow;
            _Listado = list;
            _Rows = list.Count;
            _Title = title;
            _Format = format;
        }

        private static FormattedText MakeText(int fontSize, string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Tahoma"), fontSize, Brushes.Black);
        }

        /// <summary>
        /// Subtracts the top and bottom margins and the header, then counts whole lines. For
        /// example, a height of 1056 gives (1056 - 70 - 25) / 25 = 38.44, which floors to 38.
        /// </summary>
        public static int RowsPerPage(double height)
        {
            return (int)Math.Floor((height - (2.0 * PageMargin) - HeaderHeight) / LineHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var offset = new Point(0, 0);

            dc.DrawText(MakeText(20, _Title), offset);

            offset = new Point(0, HeaderHeight);

            // The header sits at y = 25, with columns at x = 0, 180 and 360.
            dc.DrawText(MakeText(13, "Fila Nº"), offset);
            offset.X += ColumnWidth;
            const int cantidadColumnas = 2;
            for (var i = 0; i < cantidadColumnas; i++)
            {
                if (i == 0) dc.DrawText(MakeText(13, "Fecha"), offset);
                else dc.DrawText(MakeText(13, "Total"), offset);
                offset.X += ColumnWidth;
            }

            offset.X = 0;
            offset.Y += HeaderHeight;
            // Draws a 2-unit black rule across the full Width, just under the header.
            dc.DrawRectangle(Brushes.Black, null, new Rect(offset, new Size(Width, 2)));

            offset.Y += 0;
            // Starts at this page's first row and continues to the end of the list.
            for (var i = _CurrentRow; i < _Rows; i++)
            {
                // Row numbers are shown 1-based.
                dc.DrawText(MakeText(12, $"{i + 1}"), offset);
                offset.X += ColumnWidth;
                for (var k = 0; k < cantidadColumnas; k++)
                {
                    if (k == 0)
                    {
                        // Each item must be a VentasInforme, or the cast throws
                        // InvalidCastException.
                        var lis = (VentasInforme)_Listado[i];
                        dc.DrawText(MakeText(12, lis.NombreMes), offset);
                    }
                    else if (_Format)
                    {
                        var lis = (VentasInforme)_Listado[i];
                        // "C" formats the total as currency in the current culture. The else
                        // branch uses the default number format.
                        dc.DrawText(MakeText(12, lis.Total.ToString("C")), offset);
                    }
                    else
                    {
                        var lis = (VentasInforme)_Listado[i];
                        dc.DrawText(MakeText(12, lis.Total.ToString()), offset);
                    }
                    offset.X += ColumnWidth;
                }
                // Each row moves down 40 units, which is LineHeight plus 15.
                offset.Y += (LineHeight + 15);
                offset.X = 0;
            }

            offset.Y += 100;
            // Draws a 1-point "." 100 units below the last row.
            dc.DrawText(MakeText(1, "."), offset);
        }
    }
}
