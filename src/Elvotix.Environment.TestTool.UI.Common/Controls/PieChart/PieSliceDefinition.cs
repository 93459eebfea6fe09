using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Elvotix.Environment.TestTool.UI.Common.Controls.PieChart
{
    /// <summary>
    /// One slice of a <see cref="PiePlotter" />: its value and its fill. As a Freezable it raises
    /// Changed when either changes, and the plotter redraws on that.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PieSliceDefinition : Freezable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(double),
            typeof(PieSliceDefinition),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill),
            typeof(Brush),
            typeof(PieSliceDefinition),
            new PropertyMetadata(Brushes.Gray));

        /// <summary>Gets or sets the value; the slice's angle is its share of all values.</summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PieSliceDefinition();
        }
    }
}
