/*
 * Builds an .xlsx report of a test session result with Aspose.Cells and writes it to the caller's
 * stream. Named styles are registered first. Next, the details sheet gets one small table per test
 * case, and the first row of each block is recorded by test id. The summary sheet then uses that
 * map to link each test row to its block on the details sheet. The summary sheet also holds
 * session details, execution counts with a doughnut chart drawn from those count cells, and a test
 * table. The license is loaded at construction, and only once for all instances.
 */
using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Cells.Tables;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Domain.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Reporting.Excel
{
	/// <summary>
	/// A test exporter that exports test results as an Excel file.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class TestSessionExcelExporter
		: ITestSessionExporter
	{
		internal const string TestSummaryWorksheetName = "Test summary";
		internal const string TestDetailsWorksheetName = "Test details";
		internal const string SummaryChartName = "summaryChart";

		/// <summary>
		/// Static, so it is shared by every instance. It is set to true even after a failed or
		/// skipped load, so no later constructor tries again.
		/// </summary>
		private static bool _isLicenseSet;
		private readonly ILogger<TestSessionExcelExporter> _logger;

		/// <inheritdoc />
		public string DisplayName => "Excel";

		/// <inheritdoc />
		public string Extension => ".xlsx";

		/// <summary>
		/// Gets the <see cref="TestSessionExcelExporterOptions"/>.
		/// </summary>
		public TestSessionExcelExporterOptions Options { get; }

		/// <summary>
		/// Creates a new instance of <see cref="TestSessionExcelExporter"/>.
		/// </summary>
		/// <param name="loggerFactory">A <see cref="ILoggerFactory"/>.</param>
		public TestSessionExcelExporter(ILoggerFactory loggerFactory)
			: this(new TestSessionExcelExporterOptions(), loggerFactory)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="TestSessionExcelExporter"/>.
		/// </summary>
		/// <param name="options">A <see cref="TestSessionExcelExporterOptions"/>.</param>
		/// <param name="loggerFactory">A <see cref="ILoggerFactory"/>.</param>
		public TestSessionExcelExporter(TestSessionExcelExporterOptions options, ILoggerFactory loggerFactory)
		{
			Options = options
				?? throw new ArgumentNullException(nameof(options));

			// With the null-conditional call, a null factory and a factory that returns a null
			// logger both end in ArgumentNullException.
			_logger = (loggerFactory?.CreateLogger<TestSessionExcelExporter>())
				?? throw new ArgumentNullException(nameof(loggerFactory));

			// Runs after _logger is assigned, because SetLicense logs through it when loading
			// fails.
			SetLicense();
		}

		/// <inheritdoc />
		public Task ExportAsync(TestSessionResult result, Stream stream, CancellationToken cancellationToken = default)
		{
			using var workbook = new Workbook();
			// Styles must exist before the fill methods look them up by name with GetNamedStyle.
			AddSharedStyles(workbook);

			// A new workbook's existing first sheet is reused and renamed. Add is only the
			// fallback when the workbook has no sheets.
			var mainWorksheet = workbook.Worksheets.FirstOrDefault() ?? workbook.Worksheets.Add(TestSummaryWorksheetName);
			mainWorksheet.Name = TestSummaryWorksheetName;

			var detailsWorksheet = workbook.Worksheets.Add(TestDetailsWorksheetName);

			// Details are filled first because the summary's hyperlinks need the row where each
			// test case's block starts.
			var testDetailsLinkMap = FillTestDetails(result, detailsWorksheet);
			FillTestSummary(result, mainWorksheet, detailsWorksheet, testDetailsLinkMap);

			// Saving is synchronous and the stream is left open. The cancellation token is not
			// consulted, and a completed task is returned.
			workbook.Save(stream, SaveFormat.Xlsx);

			return Task.CompletedTask;
		}

		private void SetLicense()
		{
			if (_isLicenseSet)
			{
				return;
			}

			// Any failure while reading or applying the license is only logged as a warning, so
			// exporting still proceeds.
			try
			{
				var assembly = typeof(TestSessionExcelExporter).Assembly;
				// The resource name is the assembly's simple name plus ".Aspose.Total.lic". When
				// no such resource is embedded, the stream is null and nothing is applied, but the
				// flag is still set below.
				var resourceStream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Aspose.Total.lic");
				if (resourceStream != null)
				{
					var license = new License();
					license.SetLicense(resourceStream);
				}
			}
			catch (Exception ex)
			{
				_logger.LogWarning(ex, "Failed to set license for Aspose.Cells.");
			}

			_isLicenseSet = true;
		}

		/// <summary>
		/// Returns a map from test id to the 1-based row of each block's title row. A block is:
		/// title and outcome, a Message/Type header, one row per message (or one empty row), then
		/// two spacer rows.
		/// </summary>
		private static Dictionary<string, int> FillTestDetails(TestSessionResult result, Worksheet detailsWorksheet)
		{
			var testDetailsLinkMap = new Dictionary<string, int>(result.TestSuite.Count);
			detailsWorksheet.Cells.SetColumnWidthPixel(0, 650);

			int row = 1;

			foreach (var item in result.TestSuite)
			{
				// A repeated id overwrites the earlier entry, so summary links for that id point
				// at the later block.
				testDetailsLinkMap[item.TestCase.TestInfo.Id] = row;

				// String addresses such as "A1" are 1-based, unlike the integer indexes passed to
				// ListObjects.Add below.
				detailsWorksheet.Cells[$"A{row}"].PutValue(item.TestCase.TestInfo.Title);
				detailsWorksheet.Cells[$"A{row}"].SetStyle(detailsWorksheet.Workbook.GetNamedStyle("Title"));

				detailsWorksheet.Cells[$"B{row}"].PutValue(item.Outcome.ToString());
				// The outcome's enum name picks the matching style registered in AddSharedStyles.
				detailsWorksheet.Cells[$"B{row}"].SetStyle(detailsWorksheet.Workbook.GetNamedStyle(item.Outcome.ToString()));
				row++;

				// This is the title row in 1-based terms. Used as a 0-based index, the same number
				// points at the Message/Type header row written next.
				var headerRow = row - 1;

				detailsWorksheet.Cells[$"A{row}"].PutValue("Message");
				detailsWorksheet.Cells[$"B{row}"].PutValue("Type");
				row++;

				if (item.Messages.Count > 0)
				{
					foreach (var message in item.Messages)
					{
						detailsWorksheet.Cells.SetRowHeight(row, 36);

						var sb = new StringBuilder();
						// The title is put on its own line above the text only when it is not
						// blank.
						if (!string.IsNullOrWhiteSpace(message.Title))
						{
							sb.AppendLine(message.Title);
						}

						sb.Append(message.Text);

						detailsWorksheet.Cells[$"A{row}"].PutValue(sb.ToString());
						var messageStyle = detailsWorksheet.Cells[$"A{row}"].GetStyle();
						messageStyle.IsTextWrapped = true;
						detailsWorksheet.Cells[$"A{row}"].SetStyle(messageStyle);

						detailsWorksheet.Cells[$"B{row}"].PutValue(message.Type.ToString());
						row++;
					}
				}
				else
				{
					// Leaves one empty row so the table still spans a data row below its header.
					row++;
				}

				// Converts to a 0-based index of the last data row. Example: title at row 1 and
				// two messages at rows 3 and 4 leave row at 5, so lastRow is 3, which is 1-based
				// row 4. With no messages, lastRow is 2, the empty row 3.
				var lastRow = row - 2;
				var lo = detailsWorksheet.ListObjects.Add(headerRow, 0, lastRow, 1, true);
				var listObject = detailsWorksheet.ListObjects[lo];
				listObject.ShowHeaderRow = true;
				listObject.AutoFilter.Range = null;
				listObject.ShowTableStyleRowStripes = false;
				listObject.TableStyleType = TableStyleType.TableStyleLight11;

				// Leaves two blank rows between blocks. In the two-message example the next title
				// lands on row 7.
				row += 2;
			}

			// Fitting runs after all rows exist so the wrapped messages size their rows. Index 1
			// is column B, the outcome/type column; column A keeps its fixed 650-pixel width.
			detailsWorksheet.AutoFitRows();
			detailsWorksheet.AutoFitColumn(1);

			return testDetailsLinkMap;
		}

		private void FillTestSummary(
			TestSessionResult result,
			Worksheet summaryWorksheet,
			Worksheet detailsWorksheet,
			IDictionary<string, int> testDetailsLinkMap)
		{
			AddDetails(result, summaryWorksheet);
			AddExecutionSummary(result, summaryWorksheet);
			AddTestSummary(result, summaryWorksheet, detailsWorksheet, testDetailsLinkMap);

			summaryWorksheet.AutoFitColumns();

			// Auto-fit can shrink column A, so it is widened back to at least 31.
			if (summaryWorksheet.Cells.GetColumnWidth(0) < 31)
			{
				summaryWorksheet.Cells.SetColumnWidth(0, 31);
			}
		}

		private static void AddTestSummary(
			TestSessionResult result,
			Worksheet summaryWorksheet,
			Worksheet detailsWorksheet,
			IDictionary<string, int> testDetailsLinkMap)
		{
			// Starts the test table below the execution summary and its chart.
			const int summaryRow = 25;

			summaryWorksheet.Cells[$"A{summaryRow}"].PutValue("Test");
			summaryWorksheet.Cells[$"B{summaryRow}"].PutValue("Status");
			summaryWorksheet.Cells[$"C{summaryRow}"].PutValue("Details");

			int row = summaryRow;

			foreach (TestCaseResult item in result.TestSuite)
			{
				row++;
				summaryWorksheet.Cells[$"A{row}"].PutValue(item.TestCase.TestInfo.Title);
				summaryWorksheet.Cells[$"B{row}"].PutValue(item.Outcome.ToString());
				summaryWorksheet.Cells[$"B{row}"].SetStyle(summaryWorksheet.Workbook.GetNamedStyle(item.Outcome.ToString()));

				// Every id in TestSuite was added by FillTestDetails, so the lookup finds it.
				int sheetRow = testDetailsLinkMap[item.TestCase.TestInfo.Id];
				// For example, a block whose title is at row 1 with two messages gives 1 + 2 + 1 =
				// 4, the last message row. With no messages it gives the header row.
				int rowToLastMessage = sheetRow + item.Messages.Count + 1;

				// An internal link that selects the whole block, using the quoted sheet name so
				// names with spaces work.
				int hyperlinkIndex = summaryWorksheet.Hyperlinks.Add($"C{row}", 1, 1, $"'{detailsWorksheet.Name}'!A{sheetRow}:B{rowToLastMessage}");
				summaryWorksheet.Hyperlinks[hyperlinkIndex].TextToDisplay = "Details";
			}

			// With an empty suite, row stays at 25 and the table covers only the header row.
			var lo = summaryWorksheet.ListObjects.Add($"A{summaryRow}", $"C{row}", true);
			var listObject = summaryWorksheet.ListObjects[lo];
			listObject.ShowHeaderRow = true;
			listObject.ShowTableStyleRowStripes = false;
			listObject.TableStyleType = TableStyleType.TableStyleLight11;
		}

		private void AddExecutionSummary(TestSessionResult result, Worksheet summaryWorksheet)
		{
			// The 0-based indexes merge rows 9–10 across columns A–C for the heading placed in A9.
			summaryWorksheet.Cells.Merge(8, 0, 2, 3);
			summaryWorksheet.Cells["A9"].PutValue("Test Execution Summary");
			summaryWorksheet.Cells["A9"].SetStyle(summaryWorksheet.Workbook.GetNamedStyle("Heading 1"));

			summaryWorksheet.Cells["B11"].PutValue("Test cases run");
			summaryWorksheet.Cells["C11"].PutValue(result.TestSuite.Count);

			summaryWorksheet.Cells["B13"].PutValue("Failed");
			summaryWorksheet.Cells["C13"].PutValue(result.Summary.Failed);

			summaryWorksheet.Cells["B14"].PutValue("Warning");
			summaryWorksheet.Cells["C14"].PutValue(result.Summary.Warning);

			summaryWorksheet.Cells["B15"].PutValue("Passed");
			summaryWorksheet.Cells["C15"].PutValue(result.Summary.Passed);

			// The Aborted row is written only when its count is above zero. This flag also picks
			// the chart ranges, rows 13–15 or 13–16, and whether a fourth point is coloured.
			bool hasAborted = result.Summary.Aborted > 0;
			if (hasAborted)
			{
				summaryWorksheet.Cells["B16"].PutValue("Aborted");
				summaryWorksheet.Cells["C16"].PutValue(result.Summary.Aborted);
			}

			// The anchor is given as 0-based start row and column and end row and column. The size
			// is then overridden in centimetres below.
			var ci = summaryWorksheet.Charts.Add(ChartType.Doughnut, 10, 0, 21, 1);
			var chart = summaryWorksheet.Charts[ci];
			chart.Name = SummaryChartName;
			chart.ChartObject.Top = 1;
			chart.Title.IsVisible = false;
			chart.ChartArea.Border.IsVisible = false;
			chart.ChartArea.BackgroundMode = BackgroundMode.Transparent;
			chart.Placement = Aspose.Cells.Drawing.PlacementType.Move;
			chart.ChartObject.HeightCM = 5.82;
			chart.ChartObject.WidthCM = 5.87;

			if (Options.ShowLegend)
			{
				chart.Legend.Position = LegendPositionType.Bottom;
			}
			else
			{
				chart.ShowLegend = false;
			}

			// The range covers only the outcome counts; the total in C11 and the blank row 12 are
			// left out.
			int nSeriesIndex = chart.NSeries.Add(hasAborted ? "='" + summaryWorksheet.Name + "'!$C$13:$C$16" : "='" + summaryWorksheet.Name + "'!$C$13:$C$15", true);
			var series = chart.NSeries[nSeriesIndex];
			series.XValues = hasAborted ? "='" + summaryWorksheet.Name + "'!$B$13:$B$16" : "='" + summaryWorksheet.Name + "'!$B$13:$B$15";
			series.DoughnutHoleSize = 30;

			chart.PlotArea.Border.IsVisible = false;
			chart.PlotArea.BackgroundMode = BackgroundMode.Transparent;
			chart.PlotArea.Area.FillFormat.FillType = Aspose.Cells.Drawing.FillType.None;

			// Point indexes follow the range rows: 0 Failed, 1 Warning, 2 Passed, and 3 Aborted
			// when present.
			series.Points[0].Area.ForegroundColor = System.Drawing.Color.Red;
			series.Points[1].Area.ForegroundColor = System.Drawing.Color.Orange;
			series.Points[2].Area.ForegroundColor = System.Drawing.Color.Green;

			if (hasAborted)
			{
				series.Points[3].Area.ForegroundColor = System.Drawing.Color.SlateGray;
			}
		}

		private static void AddDetails(TestSessionResult result, Worksheet summaryWorksheet)
		{
			var details = result.TestSession.Details;

			summaryWorksheet.Cells["A1"].PutValue("Date time");
			// Converted to the exporting machine's local time and formatted with the current
			// culture's short general pattern.
			summaryWorksheet.Cells["B1"].PutValue(result.StartTime.ToLocalTime().ToString("g"));

			summaryWorksheet.Cells["A2"].PutValue("Time zone");
			summaryWorksheet.Cells["B2"].PutValue(details.TimeZone);

			summaryWorksheet.Cells["A3"].PutValue("Machine name");
			summaryWorksheet.Cells["B3"].PutValue(details.MachineName);

			summaryWorksheet.Cells["A4"].PutValue("Domain name");
			summaryWorksheet.Cells["B4"].PutValue(details.DomainName);

			summaryWorksheet.Cells["A5"].PutValue("User");
			summaryWorksheet.Cells["B5"].PutValue(details.UserName);

			summaryWorksheet.Cells["A6"].PutValue("Customer");
			// Shows a hyphen when the customer name is empty or whitespace.
			summaryWorksheet.Cells["B6"].PutValue(!string.IsNullOrWhiteSpace(details.CustomerName) ? details.CustomerName : "-");
		}

		/// <summary>
		/// The style names are looked up later. Failed, Warning, Passed and Aborted must equal the
		/// outcome enum names as ToString prints them, because the fill methods select styles that
		/// way.
		/// </summary>
		private static void AddSharedStyles(Workbook workbook)
		{
			var defaultStyle = workbook.CreateStyle();
			defaultStyle.Name = "Default";
			defaultStyle.Font.Name = "Calibri";
			defaultStyle.Font.Size = 11;
			defaultStyle.VerticalAlignment = TextAlignmentType.Top;
			workbook.DefaultStyle = defaultStyle;

			var h1Style = workbook.CreateStyle();
			h1Style.Name = "Heading 1";
			h1Style.Font.Name = "Calibri";
			h1Style.Font.Size = 15;
			h1Style.Font.IsBold = true;
			h1Style.Font.Color = System.Drawing.Color.FromArgb(68, 84, 106);
			h1Style.HorizontalAlignment = TextAlignmentType.Center;
			h1Style.VerticalAlignment = TextAlignmentType.Center;

			var titleStyle = workbook.CreateStyle();
			titleStyle.Name = "Title";
			titleStyle.Font.Name = "Calibri";
			titleStyle.Font.Size = 13;
			titleStyle.Font.IsBold = true;
			titleStyle.Font.Color = System.Drawing.Color.FromArgb(68, 84, 106);

			var failedStyle = workbook.CreateStyle();
			failedStyle.Name = "Failed";
			failedStyle.Font.Name = "Calibri";
			failedStyle.Font.Charset = 2;
			failedStyle.Font.Size = 11;
			failedStyle.Font.Color = System.Drawing.Color.FromArgb(156, 0, 6);
			failedStyle.Pattern = BackgroundType.Solid;
			failedStyle.SetPatternColor(BackgroundType.Solid, System.Drawing.Color.FromArgb(255, 199, 206), System.Drawing.Color.Empty);

			var warningStyle = workbook.CreateStyle();
			warningStyle.Name = "Warning";
			warningStyle.Font.Name = "Calibri";
			warningStyle.Font.Charset = 2;
			warningStyle.Font.Size = 11;
			warningStyle.Font.Color = System.Drawing.Color.FromArgb(156, 87, 0);
			warningStyle.Pattern = BackgroundType.Solid;
			warningStyle.SetPatternColor(BackgroundType.Solid, System.Drawing.Color.FromArgb(255, 235, 156), System.Drawing.Color.Empty);

			var passedStyle = workbook.CreateStyle();
			passedStyle.Name = "Passed";
			passedStyle.Font.Name = "Calibri";
			passedStyle.Font.Charset = 2;
			passedStyle.Font.Size = 11;
			passedStyle.Font.Color = System.Drawing.Color.FromArgb(0, 97, 0);
			passedStyle.Pattern = BackgroundType.Solid;
			passedStyle.SetPatternColor(BackgroundType.Solid, System.Drawing.Color.FromArgb(198, 239, 206), System.Drawing.Color.Empty);

			var abortedStyle = workbook.CreateStyle();
			abortedStyle.Name = "Aborted";
			abortedStyle.Font.Name = "Calibri";
			abortedStyle.Font.Charset = 2;
			abortedStyle.Font.Size = 11;
			abortedStyle.Font.Color = System.Drawing.Color.FromArgb(63, 63, 63);
			abortedStyle.Pattern = BackgroundType.Solid;
			abortedStyle.SetPatternColor(BackgroundType.Solid, System.Drawing.Color.FromArgb(242, 242, 242), System.Drawing.Color.Empty);
		}
	}
}
