/*
 * Code-behind for the test parameters configuration view. The constructor only loads the XAML, and
 * the class is excluded from code coverage.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views.TestConfiguration
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestParametersConfigurationView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestParametersConfigurationView : UserControl
    {
        public TestParametersConfigurationView()
        {
            InitializeComponent();
        }
    }
}
