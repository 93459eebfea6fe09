/*
 * Code-behind for the confirmation dialog view. Its constructor only loads the XAML-defined
 * content.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConfirmationDialogView.xaml
    /// </summary>
    public partial class ConfirmationDialogView : UserControl
    {
        public ConfirmationDialogView()
        {
            InitializeComponent();
        }
    }
}
