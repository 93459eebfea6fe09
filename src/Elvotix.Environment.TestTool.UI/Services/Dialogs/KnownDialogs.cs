/*
 * Names under which dialog services are registered with the dispatcher. The Material dialogs use
 * their view type names, for example Confirmation is "ConfirmationDialogView". The file pickers
 * use plain names, for example SaveFile is "SaveFile".
 */
using Elvotix.Environment.TestTool.UI.Presentation.Views;
using Elvotix.Environment.TestTool.UI.Presentation.Views.TestConfiguration;
using System.Diagnostics.CodeAnalysis;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    [ExcludeFromCodeCoverage]
    public static class KnownDialogs
    {
        public static string TestParametersConfiguration = typeof(TestParametersConfigurationView).Name;
        public static string TestSessionResultExport = typeof(TestSessionResultExportView).Name;
        public static string Confirmation = typeof(ConfirmationDialogView).Name;
        public static string SaveFile = nameof(SaveFile);
        public static string OpenFile = nameof(OpenFile);
    }
}
