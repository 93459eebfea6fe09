/*
 * Maps a non-null value to Visible and null to Collapsed, so an element bound to null takes no
 * layout space; converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    /// <summary>Object to visibility converter.</summary>
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
