/*
 * Supplies the main window's snackbar message queue and a fixed title. Both dependencies are
 * required and checked at construction.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    using System;
    using Common.Presentation;
    using MaterialDesignThemes.Wpf;
    using Platform.Hosting;

    public class ShellViewModel : ViewModelBase
    {
        public ShellViewModel(ISnackbarMessageQueue messageQueue, IApplicationInfo appInfo)
        {
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));

            if (appInfo is null)
            {
                throw new ArgumentNullException(nameof(appInfo));
            }

            // Built once. For example, name "Tool" and version "1.2" give "Tool v1.2".
            Title = $"{appInfo.Name} v{appInfo.Version}";
        }

        public ISnackbarMessageQueue MessageQueue { get; }

        public string Title { get; }
    }
}
