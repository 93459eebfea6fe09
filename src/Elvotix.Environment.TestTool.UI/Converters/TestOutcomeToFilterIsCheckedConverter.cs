/*
 * Gives the checked state of an outcome filter: true when the bound TestOutcome equals the
 * parameter. Converting back always returns the parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.UI.Common;

namespace Elvotix.Environment.TestTool.UI.Converters
{
    internal sealed class TestOutcomeToFilterIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value or parameter that is not a TestOutcome becomes null, and two nulls compare
            // equal.
            return BooleanBoxes.Box((value as TestOutcome?) == (parameter as TestOutcome?));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter;
        }
    }
}
