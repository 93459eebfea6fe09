// Stand-in for Aspose.Pdf.Text (TextFragment, TextState): a paragraph of text and its font settings.
using Aspose.Pdf;

namespace Aspose.Pdf.Text
{
    /// <summary>A paragraph of text; "$p" in it is replaced by the page number, "\n" breaks the line.</summary>
    public sealed class TextFragment : BaseParagraph
    {
        public TextFragment(string text) => Text = text;

        internal string Text { get; }
        public TextState TextState { get; set; } = new();
        public Hyperlink Hyperlink { get; set; }
    }

    /// <summary>Font settings; unset ones (size 0, no colour) come from the cell, row or table around, else 12 point black.</summary>
    public sealed class TextState
    {
        public TextState()
        {
        }

        public TextState(double fontSize) => FontSize = fontSize;

        public double FontSize { get; set; }
        public Color ForegroundColor { get; set; }

        /// <summary>This state's settings, with the unset ones taken from <paramref name="outer"/>.</summary>
        internal TextState Over(TextState outer) => new()
        {
            FontSize = FontSize > 0 ? FontSize : outer?.FontSize ?? 0,
            ForegroundColor = ForegroundColor ?? outer?.ForegroundColor
        };
    }
}
