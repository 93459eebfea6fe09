/*
 * Formats all bound values with the converter parameter as a composite format string in the
 * binding culture; for example, "{0} of {1}" with values 3 and 5 gives "3 of 5".
 */
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    /// <summary>String format converter.</summary>
    public class StringFormatConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string format)
            {
                return string.Format(culture, format, values);
            }

            // Without a string parameter, the target keeps its current value.
            return Binding.DoNothing;
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns one DoNothing per target type, so no source is ever written back.
            return Enumerable.Repeat<object>(Binding.DoNothing, targetTypes.Length).ToArray();
        }
    }
}
