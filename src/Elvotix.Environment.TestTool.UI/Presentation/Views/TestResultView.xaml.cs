/*
 * Code-behind for the test result view. It only loads its XAML layout and is left out of coverage.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestResultView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestResultView : UserControl
    {
        public TestResultView()
        {
            InitializeComponent();
        }
    }
}
