/*
 * View model for a confirmation dialog. When the dialog opens, it reads the message text and
 * whether to show a cancel button from the dialog parameters, and raises change notifications for
 * the bound view.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    using Prism.Services.Dialogs;
    using Services.Dialogs;

    public class ConfirmationDialogViewModel : DialogViewModelBase
    {
        private string _message;
        private bool _showCancelButton;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool ShowCancelButton
        {
            get => _showCancelButton;
            set => SetProperty(ref _showCancelButton, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // The keys are the property names, so callers must pass "Message" and
            // "ShowCancelButton".
            Message = parameters.GetValue<string>(nameof(Message));
            ShowCancelButton = parameters.GetValue<bool>(nameof(ShowCancelButton));
        }
    }
}
