/*
 * A linear wizard for a test session with four steps added in order: an internal first step,
 * configuration, run and result. It holds the services that steps reach through their Wizard, and
 * asks the current step whether the window may close.
 */
using System;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Discovery;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Platform.IO;
using Elvotix.Environment.TestTool.UI.Common;
using Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard;
using Elvotix.Environment.TestTool.UI.Services;
using MaterialDesignThemes.Wpf;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestSessionWizard : LinearWizard, ICloseConfirmation
    {
        public TestSessionWizard(TestSettings testSettings, ITestDiscoverer testDiscoverer, ITestSessionRunner sessionRunner, IDialogService dialogService, ISnackbarMessageQueue messageQueue, IFileOpener fileOpener, ITestSettingsUpdater settingsUpdater, IBusyIndicatorService busyIndicator)
        {
            TestSettings = testSettings ?? throw new ArgumentNullException(nameof(testSettings));
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            BusyIndicator = busyIndicator ?? throw new ArgumentNullException(nameof(busyIndicator));

            // The order here is the order GoNext and GoBack move through.
            AddStep(new FirstStep(this))
                .AddStep(new TestSessionConfigurationStep(this, testDiscoverer, settingsUpdater))
                .AddStep(new TestSessionRunStep(this, sessionRunner))
                .AddStep(new TestSessionResultStep(this, fileOpener));
        }

        public TestSettings TestSettings { get; }

        public ISnackbarMessageQueue MessageQueue { get; }

        public IDialogService DialogService { get; }

        public IBusyIndicatorService BusyIndicator { get; }

        /// <summary>
        /// A step that does not implement ICloseConfirmation lets the window close at once.
        /// </summary>
        public Task<bool> CanCloseAsync() => (CurrentStep as ICloseConfirmation)?.CanCloseAsync() ?? Task.FromResult(true);

        /// <summary>
        /// Moves back with GoBack until FirstStep is current, then one GoNext, so every call starts
        /// again from the step after FirstStep.
        /// </summary>
        internal void Start()
        {
            if (CurrentStep is not FirstStep)
            {
                while (CurrentStep is not FirstStep)
                {
                    GoBack();
                }
            }
            GoNext();
        }

        /// <summary>
        /// Accepts any input and hands the wizard's TestSettings to the configuration step as its
        /// output.
        /// </summary>
        private sealed class FirstStep : TestSessionWizardStep<object, TestSettings>
        {
            public FirstStep(TestSessionWizard wizard)
                : base(wizard)
            {
            }

            public override TestSettings GetResult() => Wizard.TestSettings;

            public override bool Assign(object input) => true;
        }
    }
}
