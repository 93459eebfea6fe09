/*
 * Validation rule that accepts blank input only when Nullable is set, and otherwise accepts any
 * text that parses as an int or a double in the binding's culture.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Elvotix.Environment.TestTool.UI.Common.Validation
{
    public sealed class BasicIntegerValidationRule
        : ValidationRule
    {
        public bool Nullable { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var strValue = Convert.ToString(value);

            if (string.IsNullOrWhiteSpace(strValue))
            {
                return Nullable
                    ? ValidationResult.ValidResult
                    : new ValidationResult(false, "Value must not be empty.");
            }

            // Because double is also tried with NumberStyles.Any, fractions and exponent forms
            // pass, e.g. 2.5 in a culture that uses a period as decimal separator.
            static bool TryParse(string s, IFormatProvider format)
            {
                return int.TryParse(s, NumberStyles.Any, format, out _)
                    || double.TryParse(s, NumberStyles.Any, format, out _);
            }

            return TryParse(strValue, cultureInfo)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, $"Value '{strValue}' could not be converted.");
        }
    }
}
