// Part of the Aspose.Cells stand-in: ClosedXML writes no charts, so the charts of each sheet are
// written into the saved .xlsx as DrawingML parts (DocumentFormat.OpenXml), and read back from them.
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Aspose.Cells
{
    internal static class ChartPackage
    {
        private const long EmuPerCm = 360000, EmuPerPixel = 9525;
        private static readonly XNamespace C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private static readonly XNamespace Xdr = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        public static void Write(Stream package, WorksheetCollection worksheets)
        {
            using var document = SpreadsheetDocument.Open(package, true);
            foreach (var worksheet in worksheets.Where(sheet => sheet.Charts.Items.Count > 0))
            {
                var sheetPart = SheetPart(document, worksheet.Name);
                var drawingPart = sheetPart.AddNewPart<DrawingsPart>();
                var drawing = new XElement(Xdr + "wsDr", new XAttribute(XNamespace.Xmlns + "xdr", Xdr), new XAttribute(XNamespace.Xmlns + "a", A),
                    new XAttribute(XNamespace.Xmlns + "c", C), new XAttribute(XNamespace.Xmlns + "r", R));
                var id = 1;
                foreach (var chart in worksheet.Charts.Items)
                {
                    var chartPart = drawingPart.AddNewPart<ChartPart>();
                    Feed(chartPart, ChartXml(chart));
                    drawing.Add(Anchor(chart, ++id, drawingPart.GetIdOfPart(chartPart)));
                }

                Feed(drawingPart, drawing);
                // A sheet's <drawing> comes before its legacy drawings, table parts and extensions.
                var next = sheetPart.Worksheet.ChildElements.FirstOrDefault(element =>
                    element is X.LegacyDrawing or X.LegacyDrawingHeaderFooter or X.TableParts or X.WorksheetExtensionList);
                var reference = new X.Drawing { Id = sheetPart.GetIdOfPart(drawingPart) };
                if (next != null) sheetPart.Worksheet.InsertBefore(reference, next);
                else sheetPart.Worksheet.Append(reference);
                sheetPart.Worksheet.Save();
            }
        }

        public static void Read(Stream package, Workbook workbook)
        {
            using var document = SpreadsheetDocument.Open(package, false);
            foreach (var worksheet in workbook.Worksheets)
            {
                var drawingPart = SheetPart(document, worksheet.Name).DrawingsPart;
                if (drawingPart == null)
                    continue;

                // Only one-cell anchors are read here, so a chart that an .xlsx places with a
                // two-cell or absolute anchor is skipped and never reaches the sheet's chart list.
                // Aspose.Cells loads a chart whatever anchor holds it.
                foreach (var anchor in XDocument.Load(drawingPart.GetStream()).Root.Elements(Xdr + "oneCellAnchor"))
                {
                    var frame = anchor.Element(Xdr + "graphicFrame");
                    var chartId = frame?.Descendants(C + "chart").FirstOrDefault()?.Attribute(R + "id")?.Value;
                    if (chartId == null)
                        continue;

                    // Every chart comes back as a doughnut in this stub, whereas Aspose.Cells
                    // reads each chart's own type from its part.
                    var chart = new Chart(worksheet, ChartType.Doughnut) { Name = frame.Descendants(Xdr + "cNvPr").First().Attribute("name")?.Value };
                    var from = anchor.Element(Xdr + "from");
                    var ext = anchor.Element(Xdr + "ext");
                    chart.ChartObject.Column = (int) from.Element(Xdr + "col");
                    chart.ChartObject.Row = (int) from.Element(Xdr + "row");
                    chart.ChartObject.Top = (int) ((long) from.Element(Xdr + "rowOff") / EmuPerPixel);
                    chart.ChartObject.WidthCM = (double) (long) ext.Attribute("cx") / EmuPerCm;
                    chart.ChartObject.HeightCM = (double) (long) ext.Attribute("cy") / EmuPerCm;
                    ReadChart(chart, XDocument.Load(drawingPart.GetPartById(chartId).GetStream()).Root);
                    worksheet.Charts.Add(chart);
                }
            }
        }

        private static WorksheetPart SheetPart(SpreadsheetDocument document, string name)
        {
            var sheet = document.WorkbookPart.Workbook.Sheets.Elements<X.Sheet>().First(item => item.Name == name);
            return (WorksheetPart) document.WorkbookPart.GetPartById(sheet.Id);
        }

        private static void Feed(OpenXmlPart part, XElement root)
        {
            using var stream = new MemoryStream();
            root.Save(stream);
            stream.Position = 0;
            part.FeedData(stream);
        }

        private static XElement Val(XName name, object value) => new(name, new XAttribute("val", value));

        private static XElement NoFill(bool area, bool line) =>
            new(C + "spPr", area ? new XElement(A + "noFill") : null, new XElement(A + "ln", line ? null : new XElement(A + "noFill")));

        private static XElement Anchor(Chart chart, int id, string chartId) =>
            new(Xdr + "oneCellAnchor",
                new XElement(Xdr + "from",
                    new XElement(Xdr + "col", chart.ChartObject.Column), new XElement(Xdr + "colOff", 0),
                    new XElement(Xdr + "row", chart.ChartObject.Row), new XElement(Xdr + "rowOff", chart.ChartObject.Top * EmuPerPixel)),
                new XElement(Xdr + "ext", new XAttribute("cx", (long) (chart.ChartObject.WidthCM * EmuPerCm)), new XAttribute("cy", (long) (chart.ChartObject.HeightCM * EmuPerCm))),
                new XElement(Xdr + "graphicFrame", new XAttribute("macro", ""),
                    new XElement(Xdr + "nvGraphicFramePr",
                        new XElement(Xdr + "cNvPr", new XAttribute("id", id), new XAttribute("name", chart.Name ?? $"Chart {id}")),
                        new XElement(Xdr + "cNvGraphicFramePr")),
                    new XElement(Xdr + "xfrm", new XElement(A + "off", new XAttribute("x", 0), new XAttribute("y", 0)),
                        new XElement(A + "ext", new XAttribute("cx", 0), new XAttribute("cy", 0))),
                    new XElement(A + "graphic", new XElement(A + "graphicData", new XAttribute("uri", C.NamespaceName),
                        new XElement(C + "chart", new XAttribute(R + "id", chartId))))),
                new XElement(Xdr + "clientData"));

        private static XElement ChartXml(Chart chart) =>
            new(C + "chartSpace", new XAttribute(XNamespace.Xmlns + "c", C), new XAttribute(XNamespace.Xmlns + "a", A), new XAttribute(XNamespace.Xmlns + "r", R),
                new XElement(C + "chart",
                    Val(C + "autoTitleDeleted", chart.Title.IsVisible ? 0 : 1),
                    new XElement(C + "plotArea",
                        new XElement(C + "layout"),
                        new XElement(C + "doughnutChart",
                            Val(C + "varyColors", 1),
                            chart.NSeries.Items.Select((series, index) => new XElement(C + "ser",
                                Val(C + "idx", index), Val(C + "order", index),
                                Enumerable.Range(0, series.Points.Count).Where(point => !series.Points[point].Area.ForegroundColor.IsEmpty).Select(point =>
                                    new XElement(C + "dPt", Val(C + "idx", point), Val(C + "bubble3D", 0),
                                        new XElement(C + "spPr", new XElement(A + "solidFill", Val(A + "srgbClr", Rgb(series.Points[point].Area.ForegroundColor)))))),
                                series.XValues == null ? null : new XElement(C + "cat", new XElement(C + "strRef", new XElement(C + "f", series.XValues.TrimStart('=')))),
                                new XElement(C + "val", new XElement(C + "numRef", new XElement(C + "f", series.Values.TrimStart('=')))))),
                            Val(C + "firstSliceAng", 0),
                            Val(C + "holeSize", chart.NSeries.Items.FirstOrDefault()?.DoughnutHoleSize ?? 50)),
                        NoFill(chart.PlotArea.BackgroundMode == BackgroundMode.Transparent || chart.PlotArea.Area.FillFormat.FillType == FillType.None, chart.PlotArea.Border.IsVisible)),
                    chart.ShowLegend ? new XElement(C + "legend", Val(C + "legendPos", "b"), Val(C + "overlay", 0)) : null,
                    Val(C + "plotVisOnly", 1)),
                NoFill(chart.ChartArea.BackgroundMode == BackgroundMode.Transparent, chart.ChartArea.Border.IsVisible));

        private static string Rgb(Color color) => $"{color.R:X2}{color.G:X2}{color.B:X2}";

        private static void ReadChart(Chart chart, XElement chartSpace)
        {
            var body = chartSpace.Element(C + "chart");
            chart.Title.IsVisible = (string) body.Element(C + "autoTitleDeleted")?.Attribute("val") != "1";
            chart.ShowLegend = body.Element(C + "legend") != null;
            ReadArea(chart.ChartArea, chartSpace.Element(C + "spPr"));
            ReadArea(chart.PlotArea, body.Element(C + "plotArea").Element(C + "spPr"));
            var doughnut = body.Element(C + "plotArea").Element(C + "doughnutChart");
            // Series are taken only from a doughnutChart element, so a chart of any other kind
            // loads here with no series at all.
            foreach (var ser in doughnut?.Elements(C + "ser") ?? Enumerable.Empty<XElement>())
            {
                var series = chart.NSeries[chart.NSeries.Add("=" + (string) ser.Element(C + "val").Descendants(C + "f").First(), true)];
                series.XValues = ser.Element(C + "cat")?.Descendants(C + "f").Select(f => "=" + (string) f).FirstOrDefault();
                series.DoughnutHoleSize = (int?) doughnut.Element(C + "holeSize")?.Attribute("val") ?? 50;
                foreach (var point in ser.Elements(C + "dPt"))
                    series.Points[(int) point.Element(C + "idx").Attribute("val")].Area.ForegroundColor =
                        ColorTranslator.FromHtml("#" + (string) point.Descendants(A + "srgbClr").First().Attribute("val"));
            }
        }

        private static void ReadArea(ChartArea area, XElement shapeProperties)
        {
            if (shapeProperties?.Element(A + "noFill") != null)
                area.BackgroundMode = BackgroundMode.Transparent;
            area.Border.IsVisible = shapeProperties?.Element(A + "ln")?.Element(A + "noFill") == null;
        }
    }
}
