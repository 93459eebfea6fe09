/*
 * The top-level view model of a test session. It reads TestSettings from options, builds a
 * TestSessionWizard from the injected services, starts it in the constructor, and passes close
 * confirmation on to the wizard.
 */
using System;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Discovery;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Platform.IO;
using Elvotix.Environment.TestTool.UI.Common;
using Elvotix.Environment.TestTool.UI.Services;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestSessionViewModel : ICloseConfirmation
    {
        public TestSessionViewModel(IOptions<TestSettings> testSettings, ITestDiscoverer testDiscoverer, ITestSessionRunner sessionRunner, IDialogService dialogService, ISnackbarMessageQueue messageQueue, IFileOpener fileOpener, ITestSettingsUpdater settingsUpdater, IBusyIndicatorService busyIndicator)
        {
            // Throws when either the options or their Value is null.
            TestSettings = testSettings?.Value ?? throw new ArgumentNullException(nameof(testSettings));
            Wizard = new TestSessionWizard(TestSettings, testDiscoverer, sessionRunner, dialogService, messageQueue, fileOpener, settingsUpdater, busyIndicator);
            // The wizard has already moved past its internal FirstStep by the time this view model
            // is returned.
            Wizard.Start();
        }

        public TestSettings TestSettings { get; }

        public TestSessionWizard Wizard { get; }

        public Task<bool> CanCloseAsync() => Wizard.CanCloseAsync();
    }
}
