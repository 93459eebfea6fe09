/*
 * Turns Prism's callback-based dialog calls into awaitable tasks, and adds confirmation helpers on
 * top of them. Each helper shows the dialog registered as KnownDialogs.Confirmation and reduces
 * its button result to a bool or a nullable bool.
 */
using Prism.Services.Dialogs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    [ExcludeFromCodeCoverage]
    public static class DialogServiceExtensions
    {
        public static Task<IDialogResult> ShowAsync(this IDialogService dialogService, string name, IDialogParameters parameters)
        {
            if (dialogService == null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }

            // The task completes only when the dialog service invokes the callback. TrySetResult
            // ignores any later invocations instead of throwing.
            TaskCompletionSource<IDialogResult> taskCompletionSource = new TaskCompletionSource<IDialogResult>();

            dialogService.Show(name, parameters, _ =>
            {
                taskCompletionSource.TrySetResult(_);
            });

            return taskCompletionSource.Task;
        }

        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters)
        {
            if (dialogService == null)
            {
                throw new ArgumentNullException(nameof(dialogService));
            }

            TaskCompletionSource<IDialogResult> taskCompletionSource = new TaskCompletionSource<IDialogResult>();

            dialogService.ShowDialog(name, parameters, _ =>
            {
                taskCompletionSource.TrySetResult(_);
            });

            return taskCompletionSource.Task;
        }
        
        public static async Task<bool> ShowConfirmationAsync(this IDialogService dialogService, IDialogParameters parameters)
        {
            IDialogResult result = await dialogService.ShowDialogAsync(KnownDialogs.Confirmation, parameters);

            // Only Yes gives true. No, Cancel, None and any other result all give false.
            return result.Result == ButtonResult.Yes;
        }

        public static Task<bool> ShowConfirmationAsync(this IDialogService dialogService, string title, string message, CancellationToken cancellationToken = default)
        {
            // The keys "Title", "Message" and "CancellationToken" are the ones the confirmation
            // dialog reads. DialogViewModelBase reads "Title".
            DialogParameters parameters = new DialogParameters
            {
                { "Title", title },
                { "Message", message },
                { "CancellationToken", cancellationToken }
            };

            return dialogService.ShowConfirmationAsync(parameters);
        }

        public static async Task<bool?> ShowConfirmationAsync(this IDialogService dialogService, IDialogParameters parameters, bool showCancelButton)
        {
            // A ShowCancelButton value already in the caller's parameters wins over the argument.
            // Note that the caller's parameter object is changed when the key is added.
            if (!parameters.ContainsKey("ShowCancelButton"))
            {
                parameters.Add("ShowCancelButton", showCancelButton);
            }

            IDialogResult result = await dialogService.ShowDialogAsync(KnownDialogs.Confirmation, parameters);

            // Gives a three-way answer: Yes gives true, No gives false, and anything else, such as
            // Cancel or None, gives null.
            switch (result.Result)
            {
                case ButtonResult.Yes:
                    return true;
                case ButtonResult.No:
                    return false;
            }

            return null;
        }
        
        public static Task<bool?> ShowConfirmationAsync(this IDialogService dialogService, string title, string message, bool showCancelButton, CancellationToken cancellationToken = default)
        {
            DialogParameters parameters = new DialogParameters
            {
                { "Title", title },
                { "Message", message },
                { "CancellationToken", cancellationToken }
            };

            return dialogService.ShowConfirmationAsync(parameters, showCancelButton);
        }
    }
}
