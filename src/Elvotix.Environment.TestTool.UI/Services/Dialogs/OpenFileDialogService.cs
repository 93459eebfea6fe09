/*
 * Opens the Win32 open-file dialog. Creating the dialog and the common setup come through
 * CreateFileDialog and InitializeFileDialog, and this class adds the open-specific options on top
 * of the shared setup. Each option is applied only when its key is present in the parameters;
 * otherwise the dialog keeps its own default.
 */
namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;
    using Prism.Services.Dialogs;

    [ExcludeFromCodeCoverage]
    public sealed class OpenFileDialogService : FileDialogService
    {
        public const string Multiselect = "Multiselect";
        public const string ReadOnlyChecked = "ReadOnlyChecked";
        public const string ShowReadOnly = "ShowReadOnly";

        protected override FileDialog CreateFileDialog()
        {
            return new OpenFileDialog();
        }

        protected override void InitializeFileDialog(FileDialog fileDialog, IDialogParameters parameters)
        {
            base.InitializeFileDialog(fileDialog, parameters);

            // The casts rely on the dialog passed in being the one CreateFileDialog returned.
            if (parameters.TryGetValue(Multiselect, out bool multiselect))
            {
                ((OpenFileDialog)fileDialog).Multiselect = multiselect;
            }

            if (parameters.TryGetValue(ReadOnlyChecked, out bool isReadOnlyChecked))
            {
                ((OpenFileDialog)fileDialog).ReadOnlyChecked = isReadOnlyChecked;
            }

            if (parameters.TryGetValue(ShowReadOnly, out bool showReadOnly))
            {
                ((OpenFileDialog)fileDialog).ShowReadOnly = showReadOnly;
            }
        }
    }
}
