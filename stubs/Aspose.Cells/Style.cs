// Stand-in for Aspose.Cells' Style and Font: a named set of formats that is copied onto ClosedXML cells.
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>General leaves the alignment as the workbook default has it.</summary>
    public enum TextAlignmentType { General, Top, Center }

    public enum BackgroundType { None, Solid }

    public sealed class Style
    {
        internal Style(Style basedOn = null)
        {
            Font = new Font
            {
                Name = basedOn?.Font.Name ?? "Calibri",
                Size = basedOn?.Font.Size ?? 11,
                IsBold = basedOn?.Font.IsBold ?? false,
                Color = basedOn?.Font.Color ?? Color.Empty,
                Charset = basedOn?.Font.Charset ?? 1
            };
            VerticalAlignment = basedOn?.VerticalAlignment ?? TextAlignmentType.General;
            HorizontalAlignment = basedOn?.HorizontalAlignment ?? TextAlignmentType.General;
        }

        public string Name { get; set; }
        public Font Font { get; }
        public TextAlignmentType VerticalAlignment { get; set; }
        public TextAlignmentType HorizontalAlignment { get; set; }
        public BackgroundType Pattern { get; set; }
        public bool IsTextWrapped { get; set; }
        /// <summary>
        /// This is private here, where Aspose.Cells makes Style.ForegroundColor public; only
        /// SetPatternColor sets it.
        /// </summary>
        private Color ForegroundColor { get; set; } = Color.Empty;

        /// <summary>
        /// color2 is dropped in this stub, whereas Aspose.Cells keeps it as the pattern's
        /// background colour. Only color1 reaches the cell, as its solid fill.
        /// </summary>
        public void SetPatternColor(BackgroundType pattern, Color color1, Color color2)
        {
            Pattern = pattern;
            ForegroundColor = color1;
        }

        internal static Style From(IXLStyle source)
        {
            var style = new Style { IsTextWrapped = source.Alignment.WrapText };
            style.Font.Name = source.Font.FontName;
            style.Font.Size = (int) source.Font.FontSize;
            style.Font.IsBold = source.Font.Bold;
            style.Font.Charset = (int) source.Font.FontCharSet;
            style.VerticalAlignment = source.Alignment.Vertical switch
            {
                XLAlignmentVerticalValues.Top => TextAlignmentType.Top,
                XLAlignmentVerticalValues.Center => TextAlignmentType.Center,
                _ => TextAlignmentType.General
            };
            // A left or right alignment reads back as General here, where Aspose.Cells reports it
            // as Left or Right.
            style.HorizontalAlignment = source.Alignment.Horizontal == XLAlignmentHorizontalValues.Center ? TextAlignmentType.Center : TextAlignmentType.General;
            if (source.Font.FontColor.ColorType == XLColorType.Color)
                style.Font.Color = source.Font.FontColor.Color;
            if (source.Fill.PatternType == XLFillPatternValues.Solid && source.Fill.BackgroundColor.ColorType == XLColorType.Color)
                style.SetPatternColor(BackgroundType.Solid, source.Fill.BackgroundColor.Color, Color.Empty);
            return style;
        }

        internal void ApplyTo(IXLStyle target)
        {
            target.Font.FontName = Font.Name;
            target.Font.FontSize = Font.Size;
            target.Font.Bold = Font.IsBold;
            target.Font.FontCharSet = (XLFontCharSet) Font.Charset;
            if (!Font.Color.IsEmpty)
                target.Font.FontColor = XLColor.FromColor(Font.Color);
            if (VerticalAlignment != TextAlignmentType.General)
                target.Alignment.Vertical = VerticalAlignment == TextAlignmentType.Top ? XLAlignmentVerticalValues.Top : XLAlignmentVerticalValues.Center;
            if (HorizontalAlignment != TextAlignmentType.General)
                target.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            target.Alignment.WrapText = IsTextWrapped;
            if (Pattern == BackgroundType.Solid && !ForegroundColor.IsEmpty)
                target.Fill.SetPatternType(XLFillPatternValues.Solid).Fill.SetBackgroundColor(XLColor.FromColor(ForegroundColor));
        }
    }

    public sealed class Font
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public bool IsBold { get; set; }
        public Color Color { get; set; }
        /// <summary>The font's character set as Excel numbers it (0 ANSI, 1 default, 2 symbol).</summary>
        public int Charset { get; set; }
    }
}
