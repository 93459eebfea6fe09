/*
 * Checks the JSON, Excel and PDF exports of a session result. It runs four small checks that end
 * as passed, warning, failed and aborted, exports the result with every registered exporter, and
 * reads each file back with its own library. ExportAsync sets a fixed duration and customer name
 * after the run, so the exported text is predictable. PdfPages and Chart pull out the parts of the
 * PDF and the workbook that the assertions compare. The second test leaves out the aborted case
 * and checks that its summary row and chart point disappear and that a given customer name
 * replaces the dash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Attributes;
using Elvotix.Environment.TestTool.Domain.Execution;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Annotations;
using Xunit;
using Charts = DocumentFormat.OpenXml.Drawing.Charts;

namespace Elvotix.Environment.TestTool.Tests
{
    public class ReportingTests
    {
        /// <summary>
        /// Adds an informational message and then a titled success message. The success message is
        /// therefore at index 1 in the JSON export, and its title and text share one cell on the
        /// details sheet.
        /// </summary>
        [TestInfo("Passing check")]
        public sealed class PassingCheck : TestBase
        {
            protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
            {
                AddInformationalMessage("Checked 3 items");
                AddSuccessMessage("All items present", "Inventory");
                return Task.CompletedTask;
            }
        }

        [TestInfo("Warning check")]
        public sealed class WarningCheck : TestBase
        {
            protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
            {
                // The only message is a warning, which the tests expect to give the Warning
                // outcome and a one-message details block.
                AddWarningMessage("Free space is low");
                return Task.CompletedTask;
            }
        }

        [TestInfo("Failing check")]
        public sealed class FailingCheck : TestBase
        {
            protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
            {
                // The text of this titled error message is searched for in the PDF detail pages.
                AddErrorMessage("Service is missing", "Services");
                return Task.CompletedTask;
            }
        }

        [TestInfo("Aborted check")]
        public sealed class AbortedCheck : TestBase
        {
            protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
            {
                // The only message is an abort message, which the tests expect to give the Aborted
                // outcome and fill the Aborted summary row.
                AddAbortMessage("Stopped by the user");
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// One hour, two minutes and three seconds, which the PDF is expected to print as 01:02:03.
        /// </summary>
        private static readonly TimeSpan SessionDuration = new(1, 2, 3);

        /// <summary>Runs the tests in a session and exports its result with every exporter the host resolves, by file name.</summary>
        private static async Task<Dictionary<string, byte[]>> ExportAsync(string customer, params Type[] tests)
        {
            using var host = TestHost.Create();
            // Each case's Order is its index in tests, and the exports are expected to list the
            // tests in that order.
            var result = await host.RunAsync(tests.Select((test, order) => new TestCase(test) { Order = order }).ToArray());
            // These values are set after the run, so the exports show fixed values instead of the
            // measured time.
            result.Duration = SessionDuration;
            result.TestSession.Details.CustomerName = customer;

            var files = new Dictionary<string, byte[]>();
            foreach (var exporter in host.Services.GetRequiredService<IEnumerable<ITestSessionExporter>>())
            {
                using var stream = new MemoryStream();
                await exporter.ExportAsync(result, stream);
                // Each key is the display name plus the extension, for example "PDF" + ".pdf"
                // gives "PDF.pdf". Two exporters with the same name and extension would share one
                // key, and the later one would win.
                files[exporter.DisplayName + exporter.Extension] = stream.ToArray();
            }

            return files;
        }

        /// <summary>Each page's words, and how many links it holds.</summary>
        private static (string Text, int Links)[] PdfPages(byte[] pdf)
        {
            using var document = PdfDocument.Open(pdf);
            // Joining the words with single spaces lets an assertion match a phrase such as "Test
            // cases run: 4" as one string. Only Link annotations count toward the page's links.
            return document.GetPages().Select(page => (string.Join(" ", page.GetWords().Select(word => word.Text)),
                page.GetAnnotations().Count(annotation => annotation.Type == AnnotationType.Link))).ToArray();
        }

        /// <summary>The summary chart's name, the cells its values come from and its coloured points.</summary>
        private static (string Name, string Values, string[] Colors) Chart(byte[] xlsx)
        {
            using var document = SpreadsheetDocument.Open(new MemoryStream(xlsx), false);
            // The summary sheet is found by its name, and its drawings part supplies both the
            // drawing's name and the chart.
            var sheet = document.WorkbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Single(item => item.Name == "Test summary");
            var drawing = ((WorksheetPart) document.WorkbookPart.GetPartById(sheet.Id)).DrawingsPart;
            // Single throws unless the drawing holds exactly one chart with exactly one pie
            // series, so an extra chart or series fails the test.
            var series = drawing.ChartParts.Single().ChartSpace.Descendants<Charts.PieChartSeries>().Single();
            return (drawing.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties>().Single().Name,
                series.GetFirstChild<Charts.Values>().Descendants<Charts.Formula>().Single().Text,
                series.Elements<Charts.DataPoint>().Select(point => point.Descendants<DocumentFormat.OpenXml.Drawing.RgbColorModelHex>().Single().Val.Value).ToArray());
        }

        [Fact]
        public async Task Session_result_exports_as_json_excel_and_pdf()
        {
            // With a null customer, the exports are expected to show a dash in place of the name.
            var files = await ExportAsync(null, typeof(PassingCheck), typeof(WarningCheck), typeof(FailingCheck), typeof(AbortedCheck));

            // The keys are sorted, so the order in which the exporters are registered does not
            // affect the comparison.
            Assert.Equal(new[] { "Excel.xlsx", "JSON.json", "PDF.pdf" }, files.Keys.OrderBy(name => name));

            var json = JObject.Parse(new StreamReader(new MemoryStream(files["JSON.json"])).ReadToEnd());
            Assert.Equal("Session", (string) json["Session"]);
            Assert.Equal(new[] { "Passed", "Warning", "Failed", "Aborted" }, json["TestSuite"].Select(test => (string) test["Outcome"]));
            // Index 1 is the success message, because PassingCheck adds its informational message
            // first.
            Assert.Equal("Success", (string) json["TestSuite"][0]["Messages"][1]["Type"]);
            Assert.Equal("All items present", (string) json["TestSuite"][0]["Messages"][1]["Text"]);

            using var workbook = new XLWorkbook(new MemoryStream(files["Excel.xlsx"]));
            Assert.Equal(new[] { "Test summary", "Test details" }, workbook.Worksheets.Select(sheet => sheet.Name));
            var summary = workbook.Worksheet("Test summary");
            var details = workbook.Worksheet("Test details");
            // B6 holds the customer name, which shows as "-" when no customer is set.
            Assert.Equal("-", summary.Cell("B6").GetString());
            // C11 holds the total of four tests, and C13 to C16 hold one count per outcome. Each
            // count row is labelled in column B, and Aborted is in row 16.
            Assert.Equal(new[] { 4.0, 1, 1, 1, 1 }, new[] { "C11", "C13", "C14", "C15", "C16" }.Select(cell => summary.Cell(cell).GetDouble()));
            Assert.Equal("Aborted", summary.Cell("B16").GetString());
            // One row per test: its status in the outcome's own fill, and a link to its block of details.
            Assert.Equal(4, Enumerable.Range(26, 4).Select(row => summary.Cell(row, 2).Style.Fill.BackgroundColor).Distinct().Count());
            // Rows 26 to 29 list the tests in run order, so row 28, the third row, is the failing
            // check.
            Assert.Equal("Failed", summary.Cell("B28").GetString());
            Assert.Equal(XLColor.FromArgb(255, 199, 206), summary.Cell("B28").Style.Fill.BackgroundColor);
            // The passing check's block covers its title, the header row and two message rows,
            // A1:B4. Rows 5 and 6 stay empty before the warning check's block at A7:B9, which
            // holds one message.
            Assert.Equal("'Test details'!A1:B4", summary.Cell("C26").GetHyperlink().InternalAddress);
            Assert.Equal("'Test details'!A7:B9", summary.Cell("C27").GetHyperlink().InternalAddress);
            Assert.Equal("Details", summary.Cell("C27").GetString());
            Assert.Equal("Warning check", details.Cell("A7").GetString());
            Assert.Equal(("Message", "Type"), (details.Cell("A8").GetString(), details.Cell("B8").GetString()));
            Assert.Equal(("Free space is low", "Warning"), (details.Cell("A9").GetString(), details.Cell("B9").GetString()));
            // A titled message puts its title and text on two lines of one cell. Removing carriage
            // returns lets the comparison pass whether the break is \n or \r\n.
            Assert.Equal("Inventory\nAll items present", details.Cell("A4").GetString().Replace("\r", ""));
            // The chart takes its values from the four count cells C13 to C16.
            Assert.Equal(("summaryChart", "'Test summary'!$C$13:$C$16"), (Chart(files["Excel.xlsx"]).Name, Chart(files["Excel.xlsx"]).Values));
            Assert.Equal(new[] { "FF0000", "FFA500", "008000", "708090" }, Chart(files["Excel.xlsx"]).Colors);

            var pages = PdfPages(files["PDF.pdf"]);
            Assert.Contains("Test Summary", pages[0].Text);
            Assert.Contains("Test cases run: 4", pages[0].Text);
            Assert.Contains("Failed: 1 Warning: 1 Passed: 1 Aborted: 1", pages[0].Text);
            Assert.Contains("Execution duration: 01:02:03", pages[0].Text);
            // With no customer, a dash follows the Customer label.
            Assert.Contains("Customer -", pages[0].Text);
            Assert.All(new[] { "Passing check", "Warning check", "Failing check", "Aborted check" }, title => Assert.Contains(title, pages[0].Text));
            // The summary page holds one link for each of the four tests listed on it.
            Assert.Equal(4, pages[0].Links);
            // The detail pages are joined into one string, so the checks do not depend on where
            // the PDF breaks its pages.
            var detailPages = string.Join(" ", pages.Skip(1).Select(page => page.Text));
            Assert.Contains("Test Details", detailPages);
            Assert.All(new[] { "Aborted check", "Inventory All items present", "Service is missing", "Stopped by the user" }, text => Assert.Contains(text, detailPages));
        }

        [Fact]
        public async Task Without_aborted_cases_there_is_no_aborted_row_or_point_and_the_customer_is_named()
        {
            var files = await ExportAsync("ACME", typeof(PassingCheck), typeof(FailingCheck));

            using var workbook = new XLWorkbook(new MemoryStream(files["Excel.xlsx"]));
            var summary = workbook.Worksheet("Test summary");
            Assert.Equal("ACME", summary.Cell("B6").GetString());
            // Without aborted cases, row 16 stays empty and the chart range ends at C15, with
            // three coloured points.
            Assert.True(summary.Cell("B16").IsEmpty());
            Assert.Equal("'Test summary'!$C$13:$C$15", Chart(files["Excel.xlsx"]).Values);
            Assert.Equal(3, Chart(files["Excel.xlsx"]).Colors.Length);

            var pages = PdfPages(files["PDF.pdf"]);
            Assert.Contains("Customer ACME", pages[0].Text);
            // Warning: 0 shows that an outcome with no tests is still listed, while Aborted is
            // left out entirely.
            Assert.Contains("Failed: 1 Warning: 0 Passed: 1", pages[0].Text);
            Assert.DoesNotContain("Aborted", pages[0].Text);
        }
    }
}
