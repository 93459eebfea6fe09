// Stand-in for Aspose.Cells.Tables (ListObjectCollection, ListObject): Excel tables made with ClosedXML.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Aspose.Cells.Tables
{
    public enum TableStyleType { TableStyleLight11 }

    public sealed class ListObjectCollection
    {
        private readonly IXLWorksheet _sheet;
        private readonly List<ListObject> _tables = new();

        internal ListObjectCollection(IXLWorksheet sheet) => _sheet = sheet;

        public ListObject this[int index] => _tables[index];

        /// <summary>A table over 0-based rows and columns; its first row is the header row.</summary>
        public int Add(int startRow, int startColumn, int endRow, int endColumn, bool hasHeaders) =>
            Add(_sheet.Range(startRow + 1, startColumn + 1, endRow + 1, endColumn + 1));

        public int Add(string startCell, string endCell, bool hasHeaders) => Add(_sheet.Range(startCell + ":" + endCell));

        private int Add(IXLRange range)
        {
            _tables.Add(new ListObject(range.CreateTable()));
            return _tables.Count - 1;
        }
    }

    public sealed class ListObject
    {
        private readonly IXLTable _table;
        private TableStyleType _tableStyleType;

        internal ListObject(IXLTable table)
        {
            _table = table;
            AutoFilter = new AutoFilter(table);
        }

        public bool ShowHeaderRow
        {
            get => _table.ShowHeaderRow;
            set => _table.ShowHeaderRow = value;
        }

        public AutoFilter AutoFilter { get; }

        public bool ShowTableStyleRowStripes
        {
            get => _table.ShowRowStripes;
            set => _table.ShowRowStripes = value;
        }

        public TableStyleType TableStyleType
        {
            get => _tableStyleType;
            set => _table.Theme = XLTableTheme.FromName((_tableStyleType = value).ToString());
        }
    }

    public sealed class AutoFilter
    {
        private readonly IXLTable _table;

        internal AutoFilter(IXLTable table) => _table = table;

        /// <summary>The filtered range; null removes the filter buttons from the table.</summary>
        public string Range
        {
            get => _table.ShowAutoFilter ? _table.RangeAddress.ToString() : null;
            // Any non-null value turns the filter buttons on over the whole table, whatever range
            // it names. Aspose.Cells filters just the range given.
            set => _table.ShowAutoFilter = value != null;
        }
    }
}
