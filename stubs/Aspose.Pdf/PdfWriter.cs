// Part of the Aspose.Pdf stand-in: lays a Document out with MigraDocCore and renders it with PdfSharpCore.
// Each page becomes a section of its own (a new page, its margins, header and footer); tables keep their
// column widths, spans, paddings, borders and repeated rows; local links jump to bookmarks.
using System;
using System.IO;
using System.Linq;
using Aspose.Pdf.Drawing;
using Aspose.Pdf.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using MigraDocument = MigraDocCore.DocumentObjectModel.Document;
using MigraVerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;

namespace Aspose.Pdf
{
    internal static class PdfWriter
    {
        /// <summary>
        /// Text is both drawn and measured in this one family, so widths from Measure match what is
        /// rendered.
        /// </summary>
        internal const string FontFamily = "DejaVu Sans";
        private const double DefaultFontSize = 12;
        internal static readonly double BodyWidth = PageInfo.Width - 2 * 72;
        private static readonly XGraphics Measure = XGraphics.CreateMeasureContext(new XSize(PageInfo.Width, PageInfo.Height), XGraphicsUnit.Point, XPageDirection.Downwards);

        public static void Write(Document document, Stream stream)
        {
            ImageSource.ImageSourceImpl ??= new ImageSharpImageSource<Rgba32>();
            var output = new MigraDocument();
            output.Styles[StyleNames.Normal].Font.Name = FontFamily;

            foreach (var page in document.Pages)
            {
                var section = output.AddSection();
                var setup = section.PageSetup;
                var margin = page.PageInfo.Margin;
                setup.PageWidth = Unit.FromPoint(PageInfo.Width);
                setup.PageHeight = Unit.FromPoint(PageInfo.Height);
                (setup.LeftMargin, setup.RightMargin, setup.TopMargin, setup.BottomMargin) = (margin.Left, margin.Right, margin.Top, margin.Bottom);
                var width = PageInfo.Width - margin.Left - margin.Right;

                if (page.Header != null)
                {
                    setup.HeaderDistance = page.Header.Margin.Top;
                    page.Header.Paragraphs.Items.ForEach(item => Add(section.Headers.Primary.Elements, item, width, null));
                }

                if (page.Footer != null)
                {
                    setup.FooterDistance = page.Footer.Margin.Bottom;
                    page.Footer.Paragraphs.Items.ForEach(item => Add(section.Footers.Primary.Elements, item, width, null));
                }

                page.Paragraphs.Items.ForEach(item => Add(section.Elements, item, width, null));
            }

            var renderer = new PdfDocumentRenderer(true) { Document = output };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(stream, false);
        }

        private static void Add(DocumentElements elements, BaseParagraph item, double width, TextState outer, double indent = 0)
        {
            if (item is Table table)
            {
                Space(elements, table.Margin.Top);
                AddTable(elements, table, width, outer, indent);
                Space(elements, table.Margin.Bottom);
                return;
            }

            var paragraph = elements.AddParagraph();
            var format = paragraph.Format;
            format.Alignment = item.HorizontalAlignment switch
            {
                HorizontalAlignment.Center => ParagraphAlignment.Center,
                HorizontalAlignment.Right => ParagraphAlignment.Right,
                _ => ParagraphAlignment.Left
            };
            (format.SpaceBefore, format.SpaceAfter) = (item.Margin.Top, item.Margin.Bottom);
            (format.LeftIndent, format.RightIndent) = (item.Margin.Left + indent, item.Margin.Right);
            if (item.Anchor != null)
                paragraph.AddBookmark(item.Anchor);

            switch (item)
            {
                case TextFragment fragment:
                    var state = fragment.TextState.Over(outer);
                    format.Font.Size = FontSize(state);
                    if (state.ForegroundColor != null)
                        format.Font.Color = ToColor(state.ForegroundColor);
                    AddText(paragraph, fragment);
                    break;
                case Image image:
                    var (imageWidth, imageHeight) = Size(image);
                    var picture = paragraph.AddImage(ImageSource.FromBinary(Guid.NewGuid() + ".png", image.Bytes));
                    (picture.LockAspectRatio, picture.Width, picture.Height) = (false, imageWidth, imageHeight);
                    break;
                case Graph graph:
                    var drawing = paragraph.AddImage(ImageSource.FromBinary(Guid.NewGuid() + ".png", graph.ToPng));
                    (drawing.LockAspectRatio, drawing.Width, drawing.Height) = (false, graph.Width, graph.Height);
                    break;
            }
        }

        private static void AddText(Paragraph paragraph, TextFragment fragment)
        {
            var lines = (fragment.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            for (var line = 0; line < lines.Length; line++)
            {
                if (line > 0)
                    paragraph.AddLineBreak();

                // Only "$p" becomes a page-number field here. Aspose also replaces "$P" with the
                // total page count, but this stub leaves "$P" in the text as it is.
                var parts = lines[line].Split("$p");
                for (var part = 0; part < parts.Length; part++)
                {
                    if (part > 0)
                        paragraph.AddPageField();
                    if (fragment.Hyperlink is LocalHyperlink link)
                        paragraph.AddHyperlink(link.Target.Anchor).AddText(parts[part]);
                    else
                        paragraph.AddText(parts[part]);
                }
            }
        }

        private static void AddTable(DocumentElements elements, Table table, double width, TextState outer, double indent)
        {
            var output = elements.AddTable();
            var padding = table.DefaultCellPadding;
            (output.LeftPadding, output.RightPadding, output.TopPadding, output.BottomPadding) = (padding.Left, padding.Right, padding.Top, padding.Bottom);
            output.Rows.LeftIndent = table.Margin.Left + indent;
            output.KeepTogether = !table.IsBroken;
            var widths = ColumnWidths(table, width);
            foreach (var column in widths)
                output.AddColumn(Unit.FromPoint(column));

            foreach (var row in table.Rows.Items)
            {
                var target = output.AddRow();
                var rowPadding = row.DefaultCellPadding ?? padding;
                (target.TopPadding, target.BottomPadding) = (rowPadding.Top, rowPadding.Bottom);
                if (row.BackgroundColor != null)
                    target.Shading.Color = ToColor(row.BackgroundColor);
                if (row.VerticalAlignment == VerticalAlignment.Top)
                    target.VerticalAlignment = MigraVerticalAlignment.Top;
                target.HeadingFormat = output.Rows.Count <= table.RepeatingRowsCount;
                var rowState = row.DefaultCellTextState?.Over(table.DefaultCellTextState.Over(outer)) ?? table.DefaultCellTextState.Over(outer);

                var column = 0;
                foreach (var cell in row.Cells.Items.TakeWhile(_ => column < widths.Length))
                {
                    var span = Math.Min(cell.ColSpan, widths.Length - column);
                    var targetCell = target.Cells[column];
                    targetCell.MergeRight = span - 1;
                    if (cell.VerticalAlignment == VerticalAlignment.Top)
                        targetCell.VerticalAlignment = MigraVerticalAlignment.Top;
                    if (table.DefaultCellBorder != null)
                        SetBorders(targetCell.Borders, table.DefaultCellBorder);

                    // Row paddings other than the table's and the cell's margin go in as indents.
                    var left = rowPadding.Left - padding.Left + cell.Margin.Left;
                    var cellWidth = widths.Skip(column).Take(span).Sum() - rowPadding.Left - rowPadding.Right - cell.Margin.Left - cell.Margin.Right;
                    var cellState = cell.DefaultCellTextState?.Over(rowState) ?? rowState;
                    cell.Paragraphs.Items.ForEach(item => Add(targetCell.Elements, item, cellWidth, cellState, left));
                    column += span;
                }
            }

            if (table.Border != null && output.Rows.Count > 0)
            {
                var border = table.Border;
                foreach (var (side, edge) in new[] { (BorderSide.Left, Edge.Left), (BorderSide.Top, Edge.Top), (BorderSide.Right, Edge.Right), (BorderSide.Bottom, Edge.Bottom) })
                    if (border.Sides.HasFlag(side))
                        output.SetEdge(0, 0, widths.Length, output.Rows.Count, edge, BorderStyle.Single, 1, ToColor(border.Color));
            }

            if (table.Anchor != null && output.Rows.Count > 0)
            {
                var first = output.Rows[0].Cells[0].Elements;
                (first.Count > 0 && first[0] is Paragraph paragraph ? paragraph : first.AddParagraph()).AddBookmark(table.Anchor);
            }
        }

        private static void SetBorders(Borders borders, BorderInfo border)
        {
            foreach (var (side, target) in new[] { (BorderSide.Left, borders.Left), (BorderSide.Top, borders.Top), (BorderSide.Right, borders.Right), (BorderSide.Bottom, borders.Bottom) })
                if (border.Sides.HasFlag(side))
                    (target.Width, target.Color) = (1, ToColor(border.Color));
        }

        /// <summary>An empty paragraph of the given height.</summary>
        private static void Space(DocumentElements elements, double height)
        {
            if (height <= 0)
                return;

            var format = elements.AddParagraph().Format;
            (format.LineSpacingRule, format.LineSpacing, format.Font.Size) = (LineSpacingRule.Exactly, height, 1);
        }

        private static double[] ColumnWidths(Table table, double width)
        {
            if (table.ColumnAdjustment == ColumnAdjustment.Customized && !string.IsNullOrWhiteSpace(table.ColumnWidths))
                return table.ColumnWidths.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(double.Parse).ToArray();

            var count = table.Rows.Items.Max(row => row.Cells.Items.Sum(cell => cell.ColSpan));
            var widths = new double[count];
            foreach (var row in table.Rows.Items)
            {
                var padding = row.DefaultCellPadding ?? table.DefaultCellPadding;
                var state = row.DefaultCellTextState?.Over(table.DefaultCellTextState) ?? table.DefaultCellTextState;
                var column = 0;
                foreach (var cell in row.Cells.Items)
                {
                    if (cell.ColSpan == 1)
                        widths[column] = Math.Max(widths[column], padding.Left + padding.Right + cell.Margin.Left + cell.Margin.Right +
                            cell.Paragraphs.Items.Select(item => NaturalWidth(item, cell.DefaultCellTextState?.Over(state) ?? state)).DefaultIfEmpty(0).Max());
                    column += cell.ColSpan;
                }
            }

            var total = widths.Sum();
            return table.ColumnAdjustment == ColumnAdjustment.AutoFitToContent || total <= 0
                ? widths
                : widths.Select(column => column * width / total).ToArray();
        }

        private static double NaturalWidth(BaseParagraph item, TextState outer) => item.Margin.Left + item.Margin.Right + item switch
        {
            TextFragment fragment => (fragment.Text ?? string.Empty).Split('\n')
                .Max(line => Measure.MeasureString(line, Font(fragment.TextState.Over(outer))).Width),
            Image image => Size(image).Width,
            Graph graph => graph.Width,
            Table table => ColumnWidths(table, BodyWidth).Sum() + table.Margin.Left,
            _ => 0
        };

        internal static double Height(Table table, double width)
        {
            var widths = ColumnWidths(table, width);
            return table.Rows.Items.Sum(row =>
            {
                var padding = row.DefaultCellPadding ?? table.DefaultCellPadding;
                var state = row.DefaultCellTextState?.Over(table.DefaultCellTextState) ?? table.DefaultCellTextState;
                return padding.Top + padding.Bottom + row.Cells.Items.Select(cell => cell.Margin.Top + cell.Margin.Bottom +
                    cell.Paragraphs.Items.Sum(item => Height(item, cell.DefaultCellTextState?.Over(state) ?? state, widths.Sum()))).DefaultIfEmpty(0).Max();
            });
        }

        private static double Height(BaseParagraph item, TextState outer, double width) => item.Margin.Top + item.Margin.Bottom + item switch
        {
            TextFragment fragment => (fragment.Text ?? string.Empty).Split('\n').Length * Font(fragment.TextState.Over(outer)).GetHeight(),
            Image image => Size(image).Height,
            Graph graph => graph.Height,
            Table table => Height(table, width),
            _ => 0
        };

        private static (double Width, double Height) Size(Image image)
        {
            var info = SixLabors.ImageSharp.Image.Identify(image.Bytes());
            return (image.FixWidth > 0 ? image.FixWidth : info.Width * image.ImageScale, image.FixHeight > 0 ? image.FixHeight : info.Height * image.ImageScale);
        }

        private static double FontSize(TextState state) => state.FontSize > 0 ? state.FontSize : DefaultFontSize;

        private static XFont Font(TextState state) => new(FontFamily, FontSize(state));

        private static MigraDocCore.DocumentObjectModel.Color ToColor(Color color) => new(color.Value.R, color.Value.G, color.Value.B);
    }
}
