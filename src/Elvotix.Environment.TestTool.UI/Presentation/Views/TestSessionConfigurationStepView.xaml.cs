/*
 * Code-behind for the configuration step of a test session. The constructor just calls
 * InitializeComponent on the XAML.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestSessionConfigurationStepView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestSessionConfigurationStepView : UserControl
    {
        public TestSessionConfigurationStepView()
        {
            InitializeComponent();
        }
    }
}
