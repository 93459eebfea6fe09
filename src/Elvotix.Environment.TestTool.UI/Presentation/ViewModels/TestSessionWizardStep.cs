/*
 * The base class of this wizard's steps. It passes through the wizard's message queue, dialog
 * service and busy indicator, so a step needs only the wizard in its constructor.
 */
using Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard;
using Elvotix.Environment.TestTool.UI.Services;
using MaterialDesignThemes.Wpf;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public abstract class TestSessionWizardStep<TInput, TOutput> : WizardStep<TestSessionWizard, TInput, TOutput>
        where TInput : class
        where TOutput : class
    {
        protected TestSessionWizardStep(TestSessionWizard wizard)
            : base(wizard)
        {
        }

        public ISnackbarMessageQueue MessageQueue => Wizard.MessageQueue;

        public IDialogService DialogService => Wizard.DialogService;

        public IBusyIndicatorService BusyIndicator => Wizard.BusyIndicator;
    }
}
