/*
 * Reports whether a TextBlock's text, measured with the block's own font settings and DPI, is
 * wider or taller than the actual size passed in. The result is a boxed true or false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    /// <summary>Text block is trimmed converter.</summary>
    [ExcludeFromCodeCoverage]
    public class TextBlockIsTrimmedConverter : IMultiValueConverter
    {
        /// <summary>The default.</summary>
        public static TextBlockIsTrimmedConverter Default = new TextBlockIsTrimmedConverter();

        /// <summary>Initializes a new instance of the <see cref="TextBlockIsTrimmedConverter" /> class.</summary>
        public TextBlockIsTrimmedConverter()
        {
            // Sizes are compared after rounding to this many decimal places.
            Precision = 3;
        }

        /// <summary>Gets or sets the precision.</summary>
        /// <value>The precision.</value>
        public int Precision { get; set; }

        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values must arrive in the order TextBlock, text, width, height; if any of them has
            // an unexpected type, the result is false.
            if (values[0] is TextBlock textBlock
                && values[1] is string text
                && values[2] is double actualWidth
                && values[3] is double actualHeight)
            {
                var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
                // No maximum width is set, so the text is measured without wrapping, at its full
                // natural extent.
                var formattedText = new FormattedText(text, culture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);

                // Rounding hides layout noise: with Precision 3, a measured width of 100.0004
                // against an actual width of 100.0001 gives 100.000 for both, which is not
                // trimmed.
                if (Math.Round(formattedText.Width, Precision) > Math.Round(actualWidth, Precision) || Math.Round(formattedText.Height, Precision) > Math.Round(actualHeight, Precision))
                {
                    return BooleanBoxes.TrueBoxedValue;
                }
            }

            return BooleanBoxes.FalseBoxedValue;
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Enumerable.Repeat<object>(Binding.DoNothing, targetTypes.Length).ToArray();
        }
    }
}
