/*
 * A multi-binding converter that takes a ConnectivityMode first and an embedded-certificate flag
 * second and returns a Visibility.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Elvotix.Environment.TestTool.Connectivity;

namespace Elvotix.Environment.TestTool.UI.Converters
{
    /// <summary>
    /// Shows certificate fields only in server mode when the embedded certificate option is off.
    /// </summary>
    internal sealed class CertificateFieldsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue for too few values or wrong types lets the binding fall back to
            // its FallbackValue.
            if (values == null || values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values[0] is not ConnectivityMode connectivityMode)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values[1] is not bool useEmbeddedCertificate)
            {
                return DependencyProperty.UnsetValue;
            }

            // Server with false gives Visible. Server with true gives Collapsed. Any other mode
            // gives Collapsed whatever the flag is.
            return connectivityMode == ConnectivityMode.Server && !useEmbeddedCertificate
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns a single DoNothing, however many target types there are.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
