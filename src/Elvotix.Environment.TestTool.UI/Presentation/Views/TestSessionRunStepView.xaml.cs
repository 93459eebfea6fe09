/*
 * Code-behind for the run step of a test session. The constructor only initializes its
 * XAML-defined controls.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestSessionRunStepView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestSessionRunStepView : UserControl
    {
        public TestSessionRunStepView()
        {
            InitializeComponent();
        }
    }
}
