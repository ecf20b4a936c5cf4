// Stand-in for Telerik UI for WPF (charting): the plot area. It holds the series, draws them
// plainly (bars, or lines for SplineSeriesDefinition) and raises ItemClick and
// ItemToolTipOpening for the point under the mouse.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Charting
{
    public class ChartArea : Control
    {
        private readonly List<Tuple<Rect, DataPoint>> _items = new List<Tuple<Rect, DataPoint>>();
        private readonly ItemToolTip2D _toolTip = new ItemToolTip2D();
        private DataPoint _toolTipPoint;

        public ChartArea()
        {
            DataSeries = new ObservableCollection<DataSeries>();
            DataSeries.CollectionChanged += DataSeriesChanged;
            _toolTip.PlacementTarget = this;
            _toolTip.Placement = PlacementMode.Mouse;
            MinHeight = 120;
        }

        public event EventHandler<ChartItemClickEventArgs> ItemClick;

        public event ItemToolTipEventHandler ItemToolTipOpening;

        public ObservableCollection<DataSeries> DataSeries { get; private set; }

        /// <summary>
        /// Kept for the callers; the plain drawing has no animations.
        /// </summary>
        public bool EnableAnimations { get; set; }

        /// <summary>
        /// Name of the legend listing this area's series.
        /// </summary>
        public string LegendName { get; set; }

        private void DataSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DataSeries series in e.OldItems)
                {
                    series.CollectionChanged -= PointsChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (DataSeries series in e.NewItems)
                {
                    series.CollectionChanged += PointsChanged;
                }
            }
            InvalidateVisual();
        }

        private void PointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            _items.Clear();
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));

            var points = DataSeries.SelectMany(s => s).ToList();
            var categories = points.Select(p => p.XCategory ?? string.Empty).Distinct().ToList();
            if (categories.Count == 0 || ActualWidth < 40 || ActualHeight < 40)
            {
                return;
            }
            double min = Math.Min(points.Min(p => p.YValue), 0);
            double max = Math.Max(points.Max(p => p.YValue), 0);
            if (max <= min)
            {
                max = min + 1;
            }

            var plot = new Rect(40, 8, ActualWidth - 48, ActualHeight - 28);
            double slot = plot.Width / categories.Count;
            Func<double, double> y = v => plot.Bottom - (v - min) / (max - min) * plot.Height;
            var axis = new Pen(Brushes.Gray, 1);
            var text = Foreground ?? Brushes.Black;
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            dc.DrawLine(axis, new Point(plot.Left, plot.Top), new Point(plot.Left, plot.Bottom));
            dc.DrawLine(axis, new Point(plot.Left, y(0)), new Point(plot.Right, y(0)));
            // Only the top value gets a label on the value axis here, where the library draws a
            // scaled axis with ticks and labels.
            dc.DrawText(new FormattedText(max.ToString("N0", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, text, pixelsPerDip), new Point(0, plot.Top));
            for (int i = 0; i < categories.Count; i++)
            {
                var label = new FormattedText(categories[i], CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, text, pixelsPerDip);
                label.MaxTextWidth = slot;
                label.MaxLineCount = 1;
                dc.DrawText(label, new Point(plot.Left + slot * i + Math.Max(0, (slot - label.Width) / 2), plot.Bottom + 4));
            }

            var bars = DataSeries.Where(s => !(s.Definition is SplineSeriesDefinition)).ToList();
            foreach (DataSeries series in DataSeries)
            {
                var appearance = series.Definition != null ? series.Definition.Appearance : new SeriesAppearance();
                // Every definition other than SplineSeriesDefinition is drawn as bars here, where
                // the library gives each series type its own look.
                if (series.Definition is SplineSeriesDefinition)
                {
                    var pen = new Pen(appearance.Foreground ?? Brushes.SteelBlue, appearance.StrokeThickness);
                    Point? previous = null;
                    foreach (DataPoint point in series)
                    {
                        var at = new Point(plot.Left + slot * (categories.IndexOf(point.XCategory ?? string.Empty) + 0.5), y(point.YValue));
                        if (previous.HasValue)
                        {
                            // Points are joined by straight segments, not the smooth curve the
                            // library draws for a spline.
                            dc.DrawLine(pen, previous.Value, at);
                        }
                        previous = at;
                        var mark = new Rect(at.X - 4, at.Y - 4, 8, 8);
                        // Only Diamond marks are drawn, and other marker shapes show nothing here.
                        // The point still gets a hit area for clicks and tool tips.
                        if (appearance.PointMark.Shape == MarkerShape.Diamond)
                        {
                            var diamond = new StreamGeometry();
                            using (var ctx = diamond.Open())
                            {
                                ctx.BeginFigure(new Point(at.X, mark.Top), true, true);
                                ctx.PolyLineTo(new[] { new Point(mark.Right, at.Y), new Point(at.X, mark.Bottom), new Point(mark.Left, at.Y) }, true, false);
                            }
                            dc.DrawGeometry(appearance.PointMark.Fill, pen, diamond);
                        }
                        _items.Add(Tuple.Create(mark, point));
                    }
                }
                else
                {
                    double width = slot * 0.8 / bars.Count;
                    var fill = appearance.Foreground ?? Brushes.SteelBlue;
                    foreach (DataPoint point in series)
                    {
                        double x = plot.Left + slot * categories.IndexOf(point.XCategory ?? string.Empty) + slot * 0.1 + width * bars.IndexOf(series);
                        var bar = new Rect(x, Math.Min(y(point.YValue), y(0)), width, Math.Abs(y(point.YValue) - y(0)));
                        dc.DrawRectangle(fill, null, bar);
                        _items.Add(Tuple.Create(bar, point));
                    }
                }
            }
        }

        private DataPoint PointAt(Point position)
        {
            // Drawn last means on top, so the last item hit wins.
            var hit = _items.LastOrDefault(item => Rect.Inflate(item.Item1, 2, 2).Contains(position));
            return hit != null ? hit.Item2 : null;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var point = PointAt(e.GetPosition(this));
            if (point != null)
            {
                ItemClick?.Invoke(this, new ChartItemClickEventArgs(point));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var point = PointAt(e.GetPosition(this));
            if (point == _toolTipPoint)
            {
                return;
            }
            _toolTipPoint = point;
            _toolTip.IsOpen = false;
            if (point != null)
            {
                _toolTip.Content = point.YValue;
                ItemToolTipOpening?.Invoke(_toolTip, new ItemToolTipEventArgs(point));
                _toolTip.IsOpen = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _toolTipPoint = null;
            _toolTip.IsOpen = false;
        }
    }
}
