using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Markup;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    /// <summary>Switch converter.</summary>
    [ContentProperty(nameof(Cases))]
    public sealed class SwitchConverter : IValueConverter
    {
        /// <summary>Initializes a new instance of the <see cref="SwitchConverter" /> class.</summary>
        public SwitchConverter()
        {
            // Cases is the XAML content property, so cases written as child elements are added to
            // this list.
            Cases = new List<SwitchConverterCase>();
        }

        /// <summary>Initializes a new instance of the <see cref="SwitchConverter" /> class.</summary>
        /// <param name="defaultValue">The default value.</param>
        public SwitchConverter(object defaultValue)
            : this()
        {
            Default = defaultValue;
        }

        /// <summary>Gets or sets the cases.</summary>
        /// <value>The cases.</value>
        public List<SwitchConverterCase> Cases { get; set; }

        /// <summary>Gets or sets the default.</summary>
        /// <value>The default.</value>
        public object Default { get; set; }

        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null Cases list behaves like an empty one and yields Default.
            if (Cases != null)
            {
                // Cases are tested in list order and the first match wins, so a later case with
                // the same When is never used.
                foreach (var switchConverterCase in Cases)
                {
                    // Static Equals: a null When matches a null value, and no type conversion
                    // happens. A When set by a XAML attribute is a string, so it will not match an
                    // int or enum value.
                    if (Equals(value, switchConverterCase.When))
                    {
                        return switchConverterCase.Then;
                    }
                }
            }

            // Null unless a default was given.
            return Default;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Switch converter case.</summary>
    [ContentProperty(nameof(Then))]
    public sealed class SwitchConverterCase
    {
        /// <summary>Initializes a new instance of the <see cref="SwitchConverterCase" /> class.</summary>
        public SwitchConverterCase()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="SwitchConverterCase" /> class.</summary>
        /// <param name="when">The when.</param>
        /// <param name="then">The then.</param>
        public SwitchConverterCase(object when, object then)
        {
            When = when;
            Then = then;
        }

        /// <summary>Gets or sets the when.</summary>
        /// <value>The when.</value>
        public object When { get; set; }

        /// <summary>Gets or sets the then.</summary>
        /// <value>The then.</value>
        public object Then { get; set; }
    }
}
