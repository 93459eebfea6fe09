/*
 * Code-behind for the view that exports test session results. It does nothing beyond loading its
 * XAML.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TestSessionResultExportView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TestSessionResultExportView : UserControl
    {
        public TestSessionResultExportView()
        {
            InitializeComponent();
        }
    }
}
