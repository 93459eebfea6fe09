/*
 * Test session view whose injected view model becomes its DataContext. A null view model throws.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels;

    [ExcludeFromCodeCoverage]
    public partial class TestSessionView : UserControl
    {
        public TestSessionView(TestSessionViewModel testSessionViewModel)
        {
            // Set before InitializeComponent, so the bindings resolve against this view model from
            // the start.
            DataContext = testSessionViewModel ?? throw new ArgumentNullException(nameof(testSessionViewModel));

            InitializeComponent();
        }
    }
}
