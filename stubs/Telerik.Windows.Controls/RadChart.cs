// Stand-in for Telerik UI for WPF: RadChart. Its DefaultView holds the area and its series;
// ItemsSource adds one bar series, one point per item (see DataPoint.FromItem). The chart saves
// itself as an image, an XPS file or an Excel XML sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using System.Xml;
using Telerik.Windows.Controls.Charting;

namespace Telerik.Windows.Controls
{
    public class RadChart : ContentControl
    {
        private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(RadChart), new PropertyMetadata(null, OnItemsSourceChanged));

        private ChartDefaultView _defaultView;
        private DataSeries _itemsSeries;

        public RadChart()
        {
            DefaultView = new ChartDefaultView { ChartTitle = new ChartTitle(), ChartLegend = new ChartLegend(), ChartArea = new ChartArea() };
        }

        public ChartDefaultView DefaultView
        {
            get { return _defaultView; }
            set
            {
                _defaultView = value;
                Content = value;
                _itemsSeries = null;
                FillItemsSeries();
            }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadChart)d).FillItemsSeries();
        }

        private void FillItemsSeries()
        {
            var area = _defaultView != null ? _defaultView.ChartArea : null;
            if (area == null)
            {
                return;
            }
            if (_itemsSeries != null)
            {
                area.DataSeries.Remove(_itemsSeries);
                _itemsSeries = null;
            }
            if (ItemsSource == null)
            {
                return;
            }
            _itemsSeries = new DataSeries();
            // Items are read only once, when ItemsSource or DefaultView is set. Later additions or
            // removals in an observable source collection do not update this series in this stub,
            // unlike Telerik's RadChart, which redraws when a bound collection raises change
            // notifications.
            foreach (object item in ItemsSource)
            {
                _itemsSeries.Add(DataPoint.FromItem(item));
            }
            area.DataSeries.Insert(0, _itemsSeries);
        }

        /// <summary>
        /// Saves the chart as drawn, at the given resolution, in the encoder's format.
        /// </summary>
        public void Save(string fileName, double dpiX, double dpiY, BitmapEncoder encoder)
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(ActualWidth * dpiX / 96)),
                Math.Max(1, (int)Math.Ceiling(ActualHeight * dpiY / 96)), dpiX, dpiY, PixelFormats.Pbgra32);
            bitmap.Render(this);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        public void ExportToXps(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (var document = new XpsDocument(fileName, FileAccess.ReadWrite))
            {
                XpsDocument.CreateXpsDocumentWriter(document).Write(this);
            }
        }

        /// <summary>
        /// Writes the series as an Excel XML sheet: one row per category, one column per series.
        /// </summary>
        public void ExportToExcelML(string fileName)
        {
            var series = _defaultView != null && _defaultView.ChartArea != null ? _defaultView.ChartArea.DataSeries.ToList() : new List<DataSeries>();
            var categories = series.SelectMany(s => s).Select(p => p.XCategory ?? string.Empty).Distinct().ToList();
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", SpreadsheetNamespace);
                writer.WriteAttributeString("xmlns", "ss", null, SpreadsheetNamespace);
                writer.WriteStartElement("Worksheet", SpreadsheetNamespace);
                writer.WriteAttributeString("Name", SpreadsheetNamespace, "Chart");
                writer.WriteStartElement("Table", SpreadsheetNamespace);
                WriteRow(writer, new object[] { string.Empty }.Concat(series.Select(s => (object)(s.LegendLabel ?? string.Empty))));
                foreach (string category in categories)
                {
                    WriteRow(writer, new object[] { category }.Concat(series.Select(s => (object)s.FirstOrDefault(p => (p.XCategory ?? string.Empty) == category)?.YValue)));
                }
                writer.WriteEndDocument();
            }
        }

        private static void WriteRow(XmlWriter writer, IEnumerable<object> values)
        {
            writer.WriteStartElement("Row", SpreadsheetNamespace);
            foreach (object value in values)
            {
                writer.WriteStartElement("Cell", SpreadsheetNamespace);
                if (value != null)
                {
                    writer.WriteStartElement("Data", SpreadsheetNamespace);
                    writer.WriteAttributeString("Type", SpreadsheetNamespace, value is double ? "Number" : "String");
                    writer.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
