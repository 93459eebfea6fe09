/*
 * Opens the Win32 save-file dialog. It creates a SaveFileDialog and, after the shared setup,
 * applies the create and overwrite prompt options. Each option changes only when its key appears
 * in the parameters.
 */
namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;
    using Prism.Services.Dialogs;

    [ExcludeFromCodeCoverage]
    public sealed class SaveFileDialogService : FileDialogService
    {
        public const string CreatePrompt = "CreatePrompt";
        public const string OverwritePrompt = "OverwritePrompt";

        protected override FileDialog CreateFileDialog()
        {
            return new SaveFileDialog();
        }

        protected override void InitializeFileDialog(FileDialog fileDialog, IDialogParameters parameters)
        {
            base.InitializeFileDialog(fileDialog, parameters);

            // The casts assume the dialog passed in came from CreateFileDialog above.
            if (parameters.TryGetValue(CreatePrompt, out bool createPrompt))
            {
                ((SaveFileDialog)fileDialog).CreatePrompt = createPrompt;
            }

            if (parameters.TryGetValue(OverwritePrompt, out bool overwritePrompt))
            {
                ((SaveFileDialog)fileDialog).OverwritePrompt = overwritePrompt;
            }
        }
    }
}
