/*
 * Builds an Aspose PDF report for one test session, with a summary page followed by a details page
 * whose content can flow onto further pages. The details page is filled first, and it returns a
 * map from each test's Id to its details table. The summary page then uses that map to give every
 * test row a "Details" link to that table. The summary chart is made by exporting the session to
 * an in-memory Excel workbook, rendering the named chart to PDF with Aspose.Cells, and turning its
 * first page into a PNG. The icon images and the license flag are static, so every report built in
 * the process shares them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Pdf;
using Aspose.Pdf.Drawing;
using Aspose.Pdf.Text;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.Reporting.Excel;
using Microsoft.Extensions.Logging;
using Color = Aspose.Pdf.Color;
using HorizontalAlignment = Aspose.Pdf.HorizontalAlignment;
using Shape = Aspose.Pdf.Drawing.Shape;
using Table = Aspose.Pdf.Table;
using VerticalAlignment = Aspose.Pdf.VerticalAlignment;

namespace Elvotix.Environment.TestTool.Reporting.Pdf;

/// <summary>
/// Each instance reports on a single TestSessionResult. The static Image objects are reused, and
/// one instance can be added to many cells and to many reports.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class TestSessionPdfReportBuilder
{
    /// <summary>
    /// Used for table borders and also as the background of section band rows, such as "Test Log"
    /// and the summary header.
    /// </summary>
    private static readonly Color BorderColor = Color.FromArgb(245, 245, 245);
    /// <summary>
    /// Foreground color of the "Details" link text in the per-test summary table.
    /// </summary>
    private static readonly Color LinkColor = Color.FromArgb(5, 99, 193);

    /// <summary>
    /// Size 14 is used for the outcome and message-type icons and size 10 for the small inline
    /// clock and checklist icons.
    /// </summary>
    private static readonly Image FailedImage = LoadImage("Failed.png", 14);
    private static readonly Image WarningImage = LoadImage("Warning.png", 14);
    private static readonly Image PassedImage = LoadImage("Passed.png", 14);
    private static readonly Image AbortedImage = LoadImage("Aborted.png", 14);
    private static readonly Image InformationImage = LoadImage("Information.png", 14);
    private static readonly Image ClockImage = LoadImage("Clock.png", 10);
    private static readonly Image CheckListImage = LoadImage("CheckList.png", 10);
    private static readonly Image ChartImage = LoadImage("Chart.png", 14);
    /// <summary>
    /// Unlike the other icons, the logo is scaled by a factor instead of given a fixed size, and it
    /// sits in the right cell of the header table.
    /// </summary>
    private static readonly Image LogoImage = new()
    {
        ImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + ".Assets.Elvotix.png"),
        ImageScale = 0.35,
        HorizontalAlignment = HorizontalAlignment.Right
    };

    private readonly TestSessionResult _result;
    private readonly IApplicationInfo _applicationInfo;
    /// <summary>
    /// Kept so that CreateChart can pass it to the Excel exporter.
    /// </summary>
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<TestSessionPdfReportBuilder> _logger;
    
    /// <summary>
    /// Static, so the license lookup runs only once per process. It is set to true even when
    /// loading fails, so a failing license is not retried.
    /// </summary>
    private static bool _isLicenseSet;

    /// <summary>
    /// _logger must be assigned before SetLicense runs, because SetLicense logs through it on
    /// failure.
    /// </summary>
    public TestSessionPdfReportBuilder(TestSessionResult result, IApplicationInfo applicationInfo, ILoggerFactory loggerFactory)
    {
        _result = result ?? throw new ArgumentNullException(nameof(result));
        _applicationInfo = applicationInfo ?? throw new ArgumentNullException(nameof(applicationInfo));
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _logger = loggerFactory.CreateLogger<TestSessionPdfReportBuilder>();
        SetLicense();
    }

    /// <summary>
    /// Both pages are created before either is filled, so the summary page comes first in the
    /// document. The details must be filled before the summary, because the summary's links need
    /// the table objects from testDetailsLinkMap.
    /// </summary>
    public async Task<Aspose.Pdf.Document> BuildReportAsync(CancellationToken cancellationToken = default)
    {
        var document = new Aspose.Pdf.Document();

        var summaryPage = AddPage(document, true);
        var detailsPage = AddPage(document);

        var testDetailsLinkMap = FillTestDetails(detailsPage);
        await FillTestSummary(summaryPage, testDetailsLinkMap, cancellationToken);

        return document;
    }

    /// <summary>
    /// Looks for an embedded resource named "&lt;assembly name&gt;.Aspose.Total.lic". If the
    /// resource is absent, nothing is applied. Any exception is logged as a warning and swallowed,
    /// so the report is still built. Only the Aspose.Pdf license is set here.
    /// </summary>
    private void SetLicense()
    {
        if (_isLicenseSet) return;
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            var licenseStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Aspose.Total.lic");
            if (licenseStream != null)
            {
                var license = new Aspose.Pdf.License();
                license.SetLicense(licenseStream);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to set license for Aspose.Pdf.");
        }
        _isLicenseSet = true;
    }
    
    /// <summary>
    /// The graph is one diameter wide and high, and the circle is centred at (radius, radius), so
    /// it fills the graph exactly. With the default radius of 3 this gives a 6×6 graph. The fill
    /// and the outline use the same color.
    /// </summary>
    private static Graph CreateCircle(Color color, float radius = 3f)
    {
        var chartGraph = new Graph(radius * 2, radius * 2);
        var shape = new Circle(radius, radius, radius)
        {
            GraphInfo = { Color = color, FillColor = color }
        };

        chartGraph.Shapes.Add(shape);
        return chartGraph;
    }

    private static TextFragment CreateTitle(string title)
    {
        var fragment = new TextFragment(title) { HorizontalAlignment = HorizontalAlignment.Center };
        fragment.TextState.FontSize = 16;
        return fragment;
    }

    /// <summary>
    /// The execution summary block comes before the per-test table, and a 15-point margin separates
    /// the parts.
    /// </summary>
    private async Task FillTestSummary(Page page, IDictionary<string, BaseParagraph> testDetailsLinkMap, CancellationToken cancellationToken = default)
    {
        page.Paragraphs.Add(CreateTitle("Test Summary"));
        var executionSummaryTable = await CreateExecutionSummaryTable(cancellationToken);
        executionSummaryTable.Margin = new MarginInfo(0, 0, 0, 15);
        page.Paragraphs.Add(executionSummaryTable);

        var table = CreateTestSummaryTable(testDetailsLinkMap);
        table.Margin = new MarginInfo(0, 0, 0, 15);
        page.Paragraphs.Add(table);
    }

    /// <summary>
    /// Each test gets one table with a header row (icon, title, duration), a "Test Log" band row
    /// and one row per message. The map is keyed by TestInfo.Id through the indexer, so if two
    /// tests share an Id, the later table wins.
    /// </summary>
    private Dictionary<string, BaseParagraph> FillTestDetails(Page page)
    {
        var viewMap = new Dictionary<string, BaseParagraph>(_result.TestSuite.Count);
        page.Paragraphs.Add(CreateTitle("Test Details"));

        foreach (var result in _result.TestSuite)
        {
            // The widths 24+281+146 add up to 451. This matches the 31+320+100 of the summary
            // table and the 28+423 of the execution summary, so all tables line up. IsBroken lets
            // a long log split across pages, and RepeatingRowsCount of 2 repeats the header and
            // "Test Log" rows on each page it continues onto.
            var table = new Table
            {
                Margin = new MarginInfo(0, 15, 0, 15),
                DefaultCellBorder = new BorderInfo(BorderSide.Bottom, BorderColor),
                DefaultCellPadding = new MarginInfo(3, 3, 3, 3),
                ColumnAdjustment = ColumnAdjustment.Customized,
                ColumnWidths = "24 281 146",
                DefaultCellTextState = { FontSize = 11 },
                IsBroken = true,
                RepeatingRowsCount = 2
            };

            var row = table.Rows.Add();

            row.DefaultCellTextState = new TextState { FontSize = 14 };
            // An outcome outside these four cases adds no icon cell, so the title and duration
            // cells move one column to the left.
            switch (result.Outcome)
            {
                case Domain.Execution.Enums.TestOutcome.Aborted:
                    row.Cells.Add().Paragraphs.Add(AbortedImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Passed:
                    row.Cells.Add().Paragraphs.Add(PassedImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Warning:
                    row.Cells.Add().Paragraphs.Add(WarningImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Failed:
                    row.Cells.Add().Paragraphs.Add(FailedImage);
                    break;
            }

            row.Cells.Add(result.TestCase.TestInfo.Title);

            var durationTable = CreateDurationTable(result.Duration);
            row.Cells.Add().Paragraphs.Add(durationTable);

            // The band row spans all three columns and uses the light band background.
            row = table.Rows.Add();
            row.DefaultCellPadding = new MarginInfo(8, 8, 10, 8);
            row.BackgroundColor = BorderColor;
            row.DefaultCellTextState = new TextState { FontSize = 12 };

            row.Cells.Add("Test Log").ColSpan = 3;

            // Unlike the outcome switch above, the icon cell here is added before the switch. A
            // message type with no case therefore leaves an empty first cell, and the text still
            // lands in the right columns.
            foreach (var message in result.Messages)
            {
                row = table.Rows.Add();
                var cell = row.Cells.Add();

                // Top alignment keeps the icon level with the first line of a message that spans
                // several lines.
                cell.VerticalAlignment = VerticalAlignment.Top;
                switch (message.Type)
                {
                    case Domain.Enums.TestMessageType.Information:
                        cell.Paragraphs.Add(InformationImage);
                        break;
                    case Domain.Enums.TestMessageType.Success:
                        cell.Paragraphs.Add(PassedImage);
                        break;
                    case Domain.Enums.TestMessageType.Warning:
                        cell.Paragraphs.Add(WarningImage);
                        break;
                    case Domain.Enums.TestMessageType.Error:
                        cell.Paragraphs.Add(FailedImage);
                        break;
                    case Domain.Enums.TestMessageType.Abort:
                        cell.Paragraphs.Add(AbortedImage);
                        break;
                }

                cell = row.Cells.Add();
                cell.ColSpan = 2;

                // The title is shown only when it is not blank. A null Text becomes an empty
                // fragment, so each message row still gets a text paragraph.
                if (!string.IsNullOrWhiteSpace(message.Title))
                    cell.Paragraphs.Add(new TextFragment(message.Title) { Margin = new MarginInfo(0, 8, 0, 0) });
                cell.Paragraphs.Add(new TextFragment(message.Text ?? string.Empty));
            }

            page.Paragraphs.Add(table);

            // The table itself is the link target, so a "Details" link jumps to where this table
            // is laid out.
            viewMap[result.TestCase.TestInfo.Id] = table;
        }

        return viewMap;
    }

    /// <summary>
    /// The top and bottom page margins are enlarged by the header's and footer's own margins so
    /// that body content starts below the header and ends above the footer. For the summary page,
    /// CreateHeader also adds the height of the details table.
    /// </summary>
    private Page AddPage(Aspose.Pdf.Document document, bool addDetails = false)
    {
        var page = document.Pages.Add();
        page.PageInfo.Margin = new MarginInfo(72, 42, 72, 42);

        var header = CreateHeader(page, addDetails);
        page.Header = header;
        page.PageInfo.Margin.Top += header.Margin.Top;

        var footer = CreateFooter();
        page.Footer = footer;
        // The footer's MarginInfo is zero in both vertical positions, so this currently adds 0 to
        // the bottom margin.
        page.PageInfo.Margin.Bottom += footer.Margin.Bottom;

        return page;
    }

    /// <summary>
    /// The header holds a title cell and a logo cell above a bottom border. When addDetails is
    /// true, the session details table is appended, and the page's top margin grows by that table's
    /// measured height so the page body does not overlap it.
    /// </summary>
    private HeaderFooter CreateHeader(Page page, bool addDetails = false)
    {
        var output = new HeaderFooter { Margin = new MarginInfo(72, 0, 72, 42) };

        var table = new Table
        {
            ColumnAdjustment = ColumnAdjustment.AutoFitToWindow,
            Border = new BorderInfo(BorderSide.Bottom, BorderColor),
            DefaultCellPadding = new MarginInfo(0, 3, 0, 0)
        };

        var row = table.Rows.Add();

        var cell = row.Cells.Add();
        cell.Paragraphs.Add(new TextFragment("Environment Test Report") { TextState = { FontSize = 18 } });

        cell = row.Cells.Add();
        cell.Paragraphs.Add(LogoImage);

        output.Paragraphs.Add(table);

        if (addDetails)
        {
            var header = CreateDetailsTable();
            header.Margin = new MarginInfo(0, 0, 0, 5);
            output.Paragraphs.Add(header);
            page.PageInfo.Margin.Top += header.GetHeight();
        }
        return output;
    }

    /// <summary>
    /// A compact 7-point table with two columns, label and value. The start time is shown in local
    /// time with the culture's short "g" format, and a blank customer name is shown as "-".
    /// </summary>
    private Table CreateDetailsTable()
    {
        var output = new Table
        {
            DefaultCellPadding = new MarginInfo(2, 1, 15, 2),
            DefaultCellTextState = new TextState(7),
            ColumnAdjustment = ColumnAdjustment.AutoFitToContent
        };

        Aspose.Pdf.Row row;
        row = output.Rows.Add();
        row.Cells.Add("Date time");
        row.Cells.Add(_result.StartTime.ToLocalTime().ToString("g"));

        row = output.Rows.Add();
        row.Cells.Add("Time zone");
        row.Cells.Add(_result.TestSession.Details.TimeZone);

        row = output.Rows.Add();
        row.Cells.Add("Machine name");
        row.Cells.Add(_result.TestSession.Details.MachineName);

        row = output.Rows.Add();
        row.Cells.Add("Domain name");
        row.Cells.Add(_result.TestSession.Details.DomainName);

        row = output.Rows.Add();
        row.Cells.Add("User");
        row.Cells.Add(_result.TestSession.Details.UserName);

        row = output.Rows.Add();
        row.Cells.Add("Customer");
        row.Cells.Add(!string.IsNullOrWhiteSpace(_result.TestSession.Details.CustomerName) ? _result.TestSession.Details.CustomerName : "-");
        return output;
    }
    
    /// <summary>
    /// The footer has three cells: the session start time, the page number, and the tool version.
    /// Aspose replaces "$p" in the centre fragment with the current page number.
    /// </summary>
    private HeaderFooter CreateFooter()
    {
        var output = new HeaderFooter { Margin = new MarginInfo(72, 0, 72, 0) };

        var table = new Table
        {
            ColumnAdjustment = ColumnAdjustment.AutoFitToWindow,
            Border = new BorderInfo(BorderSide.Top, BorderColor),
            DefaultCellPadding = new MarginInfo(0, 0, 0, 5)
        };

        var row = table.Rows.Add();

        var cell = row.Cells.Add();
        cell.Paragraphs.Add(new TextFragment(_result.StartTime.ToLocalTime().ToString("g"))
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            TextState = { FontSize = 7 }
        });

        cell = row.Cells.Add();
        cell.Paragraphs.Add(new TextFragment("$p") { HorizontalAlignment = HorizontalAlignment.Center });

        cell = row.Cells.Add();
        cell.Paragraphs.Add(new TextFragment("Environment Test Tool v" + _applicationInfo.Version)
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            TextState = { FontSize = 7 }
        });

        output.Paragraphs.Add(table);
        return output;
    }

    /// <summary>
    /// Exports the session with the Excel exporter into memory, rewinds the stream, and opens it as
    /// an Aspose.Cells workbook. The named chart is then rendered to a PDF stream, and the first
    /// page is rasterized to PNG. The result is null when the worksheet is missing or the chart
    /// lookup yields null, and the caller then leaves out the chart cell.
    /// </summary>
    private async Task<Image> CreateChart(CancellationToken cancellationToken = default)
    {
        Image image = null;
        await using var reportStream = new MemoryStream();
        // The legend is turned off here because the PDF draws its own in CreateLegendTable.
        var options = new TestSessionExcelExporterOptions { ShowLegend = false };
        var exporter = new TestSessionExcelExporter(options, _loggerFactory);
        await exporter.ExportAsync(_result, reportStream, cancellationToken);

        reportStream.Seek(0, SeekOrigin.Begin);

        using var workbook = new Aspose.Cells.Workbook(reportStream);

        var worksheet = workbook.Worksheets[TestSessionExcelExporter.TestSummaryWorksheetName];

        var chart = worksheet?.Charts[TestSessionExcelExporter.SummaryChartName];

        if (chart != null)
        {
            await using var document = new MemoryStream();
            chart.ToPdf(document);

            document.Seek(0, SeekOrigin.Begin);
            using var documentReader = new Aspose.Pdf.Document(document);

            // Aspose.Pdf page collections are 1-based, so index 1 is the first page.
            var page = documentReader.Pages[1];
            // This PNG stream is handed to the Image and is not disposed here, unlike the other
            // streams in this method.
            var documentStream = page.ConvertToPNGMemoryStream();

            image = new Image
            {
                ImageStream = documentStream,
                FixWidth = 145,
                FixHeight = 145
            };
        }

        return image;
    }

    /// <summary>
    /// The widths 10+130 hold the clock icon and the text. The format uses only the hours field, so
    /// days are dropped: 1 day 2:03:04 prints as "02:03:04".
    /// </summary>
    private static Table CreateDurationTable(TimeSpan duration)
    {
        var table = new Table { ColumnAdjustment = ColumnAdjustment.Customized, ColumnWidths = "10 130" };

        var row = table.Rows.Add();
        row.Cells.Add().Paragraphs.Add(ClockImage);
        row.Cells.Add().Paragraphs.Add(new TextFragment($"Execution duration: {duration:hh\\:mm\\:ss}") { Margin = new MarginInfo(2, 0, 0, 2) });

        return table;
    }

    /// <summary>
    /// The outer table has a band header row with a chart icon and a title. Its second row is one
    /// cell spanning both columns, and that cell holds an inner table of 165+136+140. The inner
    /// table's cells hold the chart, the case count plus legend, and the duration. When the chart
    /// is null, the count cell becomes the first cell and the later cells move left.
    /// </summary>
    private async Task<Table> CreateExecutionSummaryTable(CancellationToken cancellationToken = default)
    {
        var summaryLayoutTable = new Table
        {
            Border = new BorderInfo(BorderSide.All, BorderColor),
            ColumnAdjustment = ColumnAdjustment.Customized,
            ColumnWidths = "28 423",
            DefaultCellPadding = new MarginInfo(3, 3, 0, 3),
            DefaultCellTextState = { FontSize = 11 }
        };

        var row = summaryLayoutTable.Rows.Add();

        row.DefaultCellPadding = new MarginInfo(0, 8, 0, 8);
        row.BackgroundColor = BorderColor;
        row.DefaultCellTextState = new TextState { FontSize = 12 };
        var iconCell = row.Cells.Add();
        iconCell.Margin = new MarginInfo(8, 0, 0, 0);
        iconCell.Paragraphs.Add(ChartImage);
        row.Cells.Add().Paragraphs.Add(new TextFragment("Test Execution Summary"));

        var table = new Table
        {
            ColumnAdjustment = ColumnAdjustment.Customized,
            ColumnWidths = "165 136 140"
        };

        row = table.Rows.Add();

        var chart = await CreateChart(cancellationToken);
        if (chart != null) row.Cells.Add().Paragraphs.Add(chart);

        var cell = row.Cells.Add();
        cell.VerticalAlignment = VerticalAlignment.Top;
        var casesTable = CreateTotalCasesTable();
        casesTable.Margin = new MarginInfo(0, 0, 0, 10);
        cell.Paragraphs.Add(casesTable);

        var legendTable = CreateLegendTable();
        legendTable.Margin = new MarginInfo(2, 0, 0, 20);
        cell.Paragraphs.Add(legendTable);

        // The session's duration, added to the third cell of the summary row.
        var durationTable = CreateDurationTable(_result.Duration);
        // Spacing below the duration table within its cell.
        durationTable.Margin = new MarginInfo(0, 0, 0, 10);
        cell = row.Cells.Add();
        cell.VerticalAlignment = VerticalAlignment.Top;
        cell.Paragraphs.Add(durationTable);

        row = summaryLayoutTable.Rows.Add();
        row.VerticalAlignment = VerticalAlignment.Top;
        var mainCell = row.Cells.Add();
        mainCell.ColSpan = 2;
        mainCell.Paragraphs.Add(table);

        return summaryLayoutTable;
    }

    /// <summary>
    /// Lists one row per test with the outcome icon, the title and a "Details" local link. The
    /// dictionary indexer throws if an Id is missing. Every Id is added by FillTestDetails from the
    /// same TestSuite, so lookups succeed as long as the suite does not change between the two
    /// calls.
    /// </summary>
    private Table CreateTestSummaryTable(IDictionary<string, BaseParagraph> testDetailsLinkMap)
    {
        var linkState = new TextState { ForegroundColor = LinkColor };
        var output = new Table
        {
            DefaultCellBorder = new BorderInfo(BorderSide.Bottom, BorderColor),
            DefaultCellPadding = new MarginInfo(3, 3, 3, 3),
            ColumnAdjustment = ColumnAdjustment.Customized,
            ColumnWidths = "31 320 100",
            DefaultCellTextState = { FontSize = 11 }
        };

        foreach (var result in _result.TestSuite)
        {
            var row = output.Rows.Add();

            switch (result.Outcome)
            {
                case Domain.Execution.Enums.TestOutcome.Aborted:
                    row.Cells.Add().Paragraphs.Add(AbortedImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Passed:
                    row.Cells.Add().Paragraphs.Add(PassedImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Warning:
                    row.Cells.Add().Paragraphs.Add(WarningImage);
                    break;
                case Domain.Execution.Enums.TestOutcome.Failed:
                    row.Cells.Add().Paragraphs.Add(FailedImage);
                    break;
            }

            row.Cells.Add(result.TestCase.TestInfo.Title);

            var linkCell = row.Cells.Add();
            // Applies LinkColor only to this cell, so the other cells keep the table's default
            // text color.
            linkCell.DefaultCellTextState = linkState;
            linkCell.Paragraphs.Add(
                new TextFragment("Details") { Hyperlink = new LocalHyperlink(testDetailsLinkMap[result.TestCase.TestInfo.Id]) }
            );
        }

        return output;
    }

    /// <summary>
    /// A single row pairing the checklist icon with Summary.Total.
    /// </summary>
    private Table CreateTotalCasesTable()
    {
        var output = new Table
        {
            DefaultCellPadding = new MarginInfo(1, 1, 2, 2),
            ColumnAdjustment = ColumnAdjustment.Customized,
            ColumnWidths = "12 100"
        };

        var row = output.Rows.Add();

        var cell = row.Cells.Add();
        cell.Paragraphs.Add(CheckListImage);

        row.Cells.Add($"Test cases run: {_result.Summary.Total}");

        return output;
    }

    /// <summary>
    /// Each count gets a row with a small colored dot from CreateCircle. The Aborted row is added
    /// only when that count is above zero. The same margin object is shared by the table padding
    /// and by each fragment.
    /// </summary>
    private Table CreateLegendTable()
    {
        var margin = new MarginInfo(0, 1, 0, 2);
        var output = new Table
        {
            DefaultCellPadding = margin,
            ColumnAdjustment = ColumnAdjustment.Customized,
            ColumnWidths = "12 100"
        };

        var row = output.Rows.Add();
        var cell = row.Cells.Add();
        cell.Paragraphs.Add(CreateCircle(Color.Red));
        cell = row.Cells.Add();
        var fragment = new TextFragment($"Failed: {_result.Summary.Failed}") { Margin = margin };
        cell.Paragraphs.Add(fragment);

        row = output.Rows.Add();
        cell = row.Cells.Add();
        cell.Paragraphs.Add(CreateCircle(Color.Orange));
        cell = row.Cells.Add();
        fragment = new TextFragment($"Warning: {_result.Summary.Warning}") { Margin = margin };
        cell.Paragraphs.Add(fragment);

        row = output.Rows.Add();
        cell = row.Cells.Add();
        cell.Paragraphs.Add(CreateCircle(Color.Green));
        cell = row.Cells.Add();
        fragment = new TextFragment($"Passed: {_result.Summary.Passed}") { Margin = margin };
        cell.Paragraphs.Add(fragment);

        if (_result.Summary.Aborted > 0)
        {
            row = output.Rows.Add();
            cell = row.Cells.Add();
            cell.Paragraphs.Add(CreateCircle(Color.SlateGray));
            cell = row.Cells.Add();
            fragment = new TextFragment($"Aborted: {_result.Summary.Aborted}") { Margin = margin };
            cell.Paragraphs.Add(fragment);
        }

        return output;
    }

    /// <summary>
    /// Loads "&lt;assembly name&gt;.Assets.&lt;name&gt;" from the embedded resources as a square
    /// image with size applied to both width and height.
    /// </summary>
    private static Image LoadImage(string name, double size)
    {
        return new Image
        {
            ImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + ".Assets." + name),
            FixHeight = size,
            FixWidth = size
        };
    }
}
