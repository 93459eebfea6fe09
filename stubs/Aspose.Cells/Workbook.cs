// Stand-in for Aspose.Cells (Workbook, Worksheet, Cells, License): only what the Excel and PDF
// exporters call. The sheets are ClosedXML's; charts are written into the saved package by ChartPackage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Cells.Charts;
using Aspose.Cells.Tables;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public enum SaveFormat { Xlsx }

    /// <summary>The licence stand-in: no licence is sold for it, so it always refuses.</summary>
    public sealed class License
    {
        /// <summary>
        /// Aspose.Cells instead applies a valid licence read from the stream.
        /// </summary>
        public void SetLicense(Stream stream) =>
            throw new InvalidOperationException("The Aspose.Cells stand-in takes no licence.");
    }

    public sealed class Workbook : IDisposable
    {
        private readonly List<Style> _styles = new();
        private Style _defaultStyle;

        public Workbook()
        {
            Book = new XLWorkbook();
            Worksheets = new WorksheetCollection(this);
        }

        /// <summary>Opens a saved .xlsx with its sheets and the charts drawn on them.</summary>
        public Workbook(Stream stream)
        {
            var package = new MemoryStream();
            stream.CopyTo(package);
            Book = new XLWorkbook(package);
            Worksheets = new WorksheetCollection(this);
            ChartPackage.Read(package, this);
        }

        internal XLWorkbook Book { get; }

        public WorksheetCollection Worksheets { get; }

        public Style DefaultStyle
        {
            get => _defaultStyle;
            set
            {
                _defaultStyle = value;
                value.ApplyTo(Book.Style);
            }
        }

        public Style CreateStyle()
        {
            var style = new Style(_defaultStyle);
            _styles.Add(style);
            return style;
        }

        public Style GetNamedStyle(string name) => _styles.LastOrDefault(style => style.Name == name);

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            using var package = new MemoryStream();
            Book.SaveAs(package);
            ChartPackage.Write(package, Worksheets);
            package.Position = 0;
            package.CopyTo(stream);
        }

        public void Dispose() => Book.Dispose();
    }

    public sealed class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets;

        internal WorksheetCollection(Workbook workbook)
        {
            _workbook = workbook;
            _sheets = workbook.Book.Worksheets.Select(sheet => new Worksheet(workbook, sheet)).ToList();
        }

        public Worksheet this[string name] => _sheets.FirstOrDefault(sheet => sheet.Name == name);

        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(_workbook, _workbook.Book.Worksheets.Add(name));
            _sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator() => _sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Cells = new Cells(sheet);
            ListObjects = new ListObjectCollection(sheet);
            Hyperlinks = new HyperlinkCollection(sheet);
            Charts = new ChartCollection(this);
        }

        internal IXLWorksheet Sheet { get; }

        public Workbook Workbook { get; }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public Cells Cells { get; }

        public ListObjectCollection ListObjects { get; }

        public HyperlinkCollection Hyperlinks { get; }

        public ChartCollection Charts { get; }

        public void AutoFitRows() => Sheet.RowsUsed().AdjustToContents();

        public void AutoFitColumn(int column) => Sheet.Column(column + 1).AdjustToContents();

        public void AutoFitColumns() => Sheet.ColumnsUsed().AdjustToContents();
    }

    /// <summary>Rows and columns are 0-based here, cell names ("A1") as in Excel.</summary>
    public sealed class Cells
    {
        private readonly IXLWorksheet _sheet;

        internal Cells(IXLWorksheet sheet) => _sheet = sheet;

        public Cell this[string cellName] => new(_sheet.Cell(cellName));

        // Excel keeps column widths in characters of the default font (Calibri 11: 7 pixels, plus 5 of padding).
        public void SetColumnWidthPixel(int column, int pixels) => _sheet.Column(column + 1).Width = (pixels - 5) / 7.0;

        public double GetColumnWidth(int column) => _sheet.Column(column + 1).Width;

        public void SetColumnWidth(int column, double width) => _sheet.Column(column + 1).Width = width;

        public void SetRowHeight(int row, double height) => _sheet.Row(row + 1).Height = height;

        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns) =>
            _sheet.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns).Merge();
    }

    public sealed class Cell
    {
        private readonly IXLCell _cell;

        internal Cell(IXLCell cell) => _cell = cell;

        public void PutValue(string value) => _cell.Value = value;

        public void PutValue(int value) => _cell.Value = value;

        public Style GetStyle() => Style.From(_cell.Style);

        public void SetStyle(Style style) => style.ApplyTo(_cell.Style);
    }

    public sealed class HyperlinkCollection
    {
        private readonly IXLWorksheet _sheet;
        private readonly List<Hyperlink> _links = new();

        internal HyperlinkCollection(IXLWorksheet sheet) => _sheet = sheet;

        public Hyperlink this[int index] => _links[index];

        /// <summary>Links the cells from <paramref name="cellName"/> on to an address in this workbook ("'Sheet'!A1:B2") or a URL.</summary>
        public int Add(string cellName, int totalRows, int totalColumns, string address)
        {
            var first = _sheet.Cell(cellName);
            var range = _sheet.Range(first, first.CellBelow(totalRows - 1).CellRight(totalColumns - 1));
            foreach (var cell in range.Cells())
                cell.SetHyperlink(address.Contains("://") ? new XLHyperlink(new Uri(address)) : new XLHyperlink(address));

            _links.Add(new Hyperlink(first));
            return _links.Count - 1;
        }
    }

    public sealed class Hyperlink
    {
        private readonly IXLCell _cell;

        internal Hyperlink(IXLCell cell) => _cell = cell;

        /// <summary>The text the linked cell shows.</summary>
        public string TextToDisplay
        {
            get => _cell.GetString();
            set => _cell.Value = value;
        }
    }
}
