// Stand-in for Telerik UI for WPF (charting): series, points and their appearance.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Charting
{
    /// <summary>
    /// One value of a series: YValue over the category XCategory, with the data item it was made
    /// from, if any.
    /// </summary>
    public class DataPoint
    {
        public double YValue { get; set; }

        public string XCategory { get; set; }

        public object DataItem { get; set; }

        /// <summary>
        /// Point of a bound item: its first numeric property gives YValue and its first text
        /// property XCategory.
        /// </summary>
        internal static DataPoint FromItem(object item)
        {
            var point = new DataPoint { DataItem = item };
            var props = item.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var value = props.FirstOrDefault(p => IsNumeric(p.PropertyType));
            var category = props.FirstOrDefault(p => p.PropertyType == typeof(string));
            if (value != null)
            {
                point.YValue = Convert.ToDouble(value.GetValue(item, null) ?? 0d);
            }
            if (category != null)
            {
                point.XCategory = (string)category.GetValue(item, null);
            }
            return point;
        }

        private static bool IsNumeric(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(double) || type == typeof(decimal) || type == typeof(float)
                || type == typeof(int) || type == typeof(long) || type == typeof(short);
        }
    }

    public class DataSeries : ObservableCollection<DataPoint>
    {
        public string LegendLabel { get; set; }

        /// <summary>
        /// How the series is drawn; without one it is drawn as bars.
        /// </summary>
        public SeriesDefinition Definition { get; set; }
    }

    public class SeriesDefinition
    {
        public SeriesDefinition()
        {
            Appearance = new SeriesAppearance();
        }

        public SeriesAppearance Appearance { get; private set; }
    }

    /// <summary>
    /// Line through the points of the series.
    /// </summary>
    public class SplineSeriesDefinition : SeriesDefinition
    {
    }

    public class SeriesAppearance
    {
        public SeriesAppearance()
        {
            StrokeThickness = 1;
            Foreground = Brushes.SteelBlue;
            PointMark = new PointMarkAppearance();
        }

        public double StrokeThickness { get; set; }

        public Brush Foreground { get; set; }

        public PointMarkAppearance PointMark { get; private set; }
    }

    public class PointMarkAppearance
    {
        public MarkerShape Shape { get; set; }

        public Brush Fill { get; set; }
    }

    public enum MarkerShape
    {
        None,
        Diamond
    }
}
