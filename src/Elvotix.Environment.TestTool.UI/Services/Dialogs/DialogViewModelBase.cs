/*
 * Base view model for Prism dialogs. It takes the title from the opening parameters and closes the
 * dialog through CloseCommand. The chosen button and the shared OutputParameters are sent to
 * whoever listens on RequestClose.
 */
using Elvotix.Environment.TestTool.UI.Common.Presentation;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    public class DialogViewModelBase : ViewModelBase, IDialogAware
    {
        public DialogViewModelBase()
        {
            // The same instance goes into every close result, so subclasses fill it before the
            // dialog closes.
            OutputParameters = new DialogParameters();
            // Bound with a ButtonResult as the command parameter. A null parameter disables the
            // command.
            CloseCommand = new DelegateCommand<ButtonResult?>(OnCloseCommandExecute, OnCloseCommandCanExecute);
        }
        
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public DialogParameters OutputParameters { get; }
        
        public DelegateCommand<ButtonResult?> CloseCommand { get; }
        
        public event Action<IDialogResult> RequestClose;
        
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("Title");
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        protected virtual void OnRequestClose(ButtonResult buttonResult)
        {
            DialogResult dialogResult = new DialogResult(buttonResult, OutputParameters);

            // Does nothing when no dialog host has subscribed.
            RequestClose?.Invoke(dialogResult);
        }

        private bool OnCloseCommandCanExecute(ButtonResult? result)
        {
            return result != null;
        }

        private void OnCloseCommandExecute(ButtonResult? result)
        {
            if (result != null)
            {
                OnRequestClose(result.Value);
            }
        }
    }
}
