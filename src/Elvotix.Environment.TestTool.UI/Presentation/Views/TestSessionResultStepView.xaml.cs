/*
 * Code-behind for the result step of a test session. Its only work is loading the XAML content.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestSessionResultStepView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestSessionResultStepView : UserControl
    {
        public TestSessionResultStepView()
        {
            InitializeComponent();
        }
    }
}
