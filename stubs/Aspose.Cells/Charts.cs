// Stand-in for Aspose.Cells.Charts and Aspose.Cells.Drawing: the doughnut chart the Excel exporter
// draws over its summary cells. ChartPackage writes it into the .xlsx and reads it back; ToPdf draws
// it with PdfSharpCore from the cells its series point at.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Aspose.Cells.Drawing;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Aspose.Cells.Drawing
{
    public enum PlacementType { Move }

    public enum FillType { Automatic, None }
}

namespace Aspose.Cells.Charts
{
    public enum ChartType { Doughnut }

    public enum LegendPositionType { Bottom }

    public enum BackgroundMode { Automatic, Transparent }

    public sealed class ChartCollection
    {
        private readonly Worksheet _worksheet;
        private readonly List<Chart> _charts = new();

        internal ChartCollection(Worksheet worksheet) => _worksheet = worksheet;

        internal IReadOnlyList<Chart> Items => _charts;

        public Chart this[int index] => _charts[index];

        public Chart this[string name] => _charts.FirstOrDefault(chart => chart.Name == name);

        /// <summary>Places a chart over 0-based cells, sized as they are by default (64 by 20 pixels each).</summary>
        public int Add(ChartType type, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
        {
            var chart = new Chart(_worksheet, type);
            chart.ChartObject.Row = upperLeftRow;
            chart.ChartObject.Column = upperLeftColumn;
            chart.ChartObject.WidthCM = (lowerRightColumn - upperLeftColumn) * 64 * 2.54 / 96;
            chart.ChartObject.HeightCM = (lowerRightRow - upperLeftRow) * 20 * 2.54 / 96;
            return Add(chart);
        }

        internal int Add(Chart chart)
        {
            _charts.Add(chart);
            return _charts.Count - 1;
        }
    }

    public sealed class Chart
    {
        internal const string FontFamily = "DejaVu Sans";

        internal Chart(Worksheet worksheet, ChartType type)
        {
            Worksheet = worksheet;
            Type = type;
        }

        internal Worksheet Worksheet { get; }
        internal ChartType Type { get; }

        public string Name { get; set; }
        public ChartShape ChartObject { get; } = new();
        public Title Title { get; } = new();
        public ChartArea ChartArea { get; } = new();
        public ChartArea PlotArea { get; } = new();
        /// <summary>
        /// Placement is kept, but nothing in this stub reads it, so it reaches neither the saved
        /// file nor the PDF. Aspose.Cells saves it with the chart's anchor.
        /// </summary>
        public PlacementType Placement { get; set; }
        public Legend Legend { get; } = new();
        public bool ShowLegend { get; set; } = true;
        public SeriesCollection NSeries { get; } = new();

        /// <summary>Writes the chart as a one-page PDF of its own size, drawn from its series' cells.</summary>
        public void ToPdf(Stream stream)
        {
            using var document = new PdfDocument();
            var page = document.AddPage();
            page.Width = XUnit.FromCentimeter(ChartObject.WidthCM);
            page.Height = XUnit.FromCentimeter(ChartObject.HeightCM);
            double width = page.Width.Point, height = page.Height.Point, legendHeight = 0;

            using (var gfx = XGraphics.FromPdfPage(page))
            {
                if (ChartArea.BackgroundMode != BackgroundMode.Transparent)
                    gfx.DrawRectangle(XBrushes.White, 0, 0, width, height);
                if (ChartArea.Border.IsVisible)
                    gfx.DrawRectangle(XPens.Gray, 0.5, 0.5, width - 1, height - 1);

                // Only the first series is drawn here; Aspose.Cells renders every series of the
                // chart.
                var series = NSeries.Items.FirstOrDefault();
                if (series != null)
                {
                    var values = Cells(series.Values).Select(cell => cell.IsEmpty() ? 0 : cell.GetDouble()).ToArray();
                    if (ShowLegend)
                    {
                        legendHeight = 16;
                        DrawLegend(gfx, series, Cells(series.XValues).Select(cell => cell.GetFormattedString()).ToArray(), width, height);
                    }

                    DrawDoughnut(gfx, series, values, width / 2, (height - legendHeight) / 2, (Math.Min(width, height - legendHeight) - 8) / 2);
                }
            }

            document.Save(stream, false);
        }

        private IEnumerable<ClosedXML.Excel.IXLCell> Cells(string formula) =>
            formula == null ? Enumerable.Empty<ClosedXML.Excel.IXLCell>() : Worksheet.Workbook.Book.Range(formula.TrimStart('=')).Cells(false);

        private static XBrush Brush(Series series, int point)
        {
            var color = point < series.Points.Count ? series.Points[point].Area.ForegroundColor : Color.Empty;
            return color.IsEmpty ? XBrushes.Gray : new XSolidBrush(XColor.FromArgb(color.R, color.G, color.B));
        }

        private static void DrawDoughnut(XGraphics gfx, Series series, double[] values, double x, double y, double outer)
        {
            var inner = outer * series.DoughnutHoleSize / 100.0;
            double total = values.Sum(), start = -90;
            for (var point = 0; point < values.Length && total > 0; point++)
            {
                var sweep = 360 * values[point] / total;
                if (sweep <= 0)
                    continue;

                var path = new XGraphicsPath();
                path.AddArc(x - outer, y - outer, 2 * outer, 2 * outer, start, sweep);
                path.AddArc(x - inner, y - inner, 2 * inner, 2 * inner, start + sweep, -sweep);
                path.CloseFigure();
                gfx.DrawPath(new XPen(XColors.White, 0.75), Brush(series, point), path);
                start += sweep;
            }
        }

        private static void DrawLegend(XGraphics gfx, Series series, string[] names, double width, double height)
        {
            var font = new XFont(FontFamily, 7);
            var widths = names.Select(name => 9 + gfx.MeasureString(name, font).Width + 6).ToArray();
            var x = (width - widths.Sum()) / 2;
            for (var point = 0; point < names.Length; point++)
            {
                gfx.DrawRectangle(Brush(series, point), x, height - 11, 6, 6);
                gfx.DrawString(names[point], font, XBrushes.Black, x + 9, height - 5);
                x += widths[point];
            }
        }
    }

    /// <summary>Where the chart sits: its anchor cell (0-based), an offset in pixels below its top, and its size.</summary>
    public sealed class ChartShape
    {
        internal int Row { get; set; }
        internal int Column { get; set; }
        public int Top { get; set; }
        public double WidthCM { get; set; }
        public double HeightCM { get; set; }
    }

    public sealed class Title
    {
        public bool IsVisible { get; set; } = true;
    }

    public sealed class ChartArea
    {
        public Line Border { get; } = new();
        public BackgroundMode BackgroundMode { get; set; }
        public Area Area { get; } = new();
    }

    public sealed class Line
    {
        public bool IsVisible { get; set; } = true;
    }

    public sealed class Legend
    {
        public LegendPositionType Position { get; set; }
    }

    public sealed class SeriesCollection
    {
        private readonly List<Series> _series = new();

        internal IReadOnlyList<Series> Items => _series;

        public Series this[int index] => _series[index];

        /// <summary>Adds a series over a range of one column (vertical) or one row of values, e.g. "='Sheet'!$C$1:$C$3".</summary>
        public int Add(string area, bool isVertical)
        {
            _series.Add(new Series { Values = area });
            return _series.Count - 1;
        }
    }

    public sealed class Series
    {
        /// <summary>
        /// This is internal here, unlike the public Series.Values of Aspose.Cells, so code outside
        /// this assembly can neither read nor change a series' range.
        /// </summary>
        internal string Values { get; set; }
        public string XValues { get; set; }
        public int DoughnutHoleSize { get; set; } = 50;
        public ChartPointCollection Points { get; } = new();
    }

    /// <summary>The formats of the series' points, by index; a point's entry is made when first asked for.</summary>
    public sealed class ChartPointCollection
    {
        private readonly List<ChartPoint> _points = new();

        internal int Count => _points.Count;

        public ChartPoint this[int index]
        {
            get
            {
                while (_points.Count <= index)
                    _points.Add(new ChartPoint());
                return _points[index];
            }
        }
    }

    public sealed class ChartPoint
    {
        public Area Area { get; } = new();
    }

    public sealed class Area
    {
        public Color ForegroundColor { get; set; } = Color.Empty;
        public FillFormat FillFormat { get; } = new();
    }

    public sealed class FillFormat
    {
        public FillType FillType { get; set; }
    }
}
