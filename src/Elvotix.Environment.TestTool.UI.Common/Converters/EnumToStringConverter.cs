/*
 * One-way WPF value converter that renders any enum value as a human-readable string via Humanizer
 * and returns every other value, null included, unchanged; ConvertBack returns Binding.DoNothing,
 * so the binding source is never written.
 */
using System;
using System.Windows.Data;
using Humanizer;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value != null && value.GetType().IsEnum)
            {
                return ((Enum)value).Humanize();
            }

            return value;
        }

        /// <remarks>One Way only.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
