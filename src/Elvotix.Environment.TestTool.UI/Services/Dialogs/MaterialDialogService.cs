/*
 * Prism dialog service. It resolves a dialog's view and view model from the service provider by
 * the view type's short name and shows them in an IDialogWindow from that same provider. Before
 * the window is shown, it ties the window to the view model. RequestClose stores a result and
 * closes the window, CanCloseDialog can veto any close, and on close every handler is removed and
 * the caller's callback receives the result. An optional cancellation token in the parameters
 * closes the dialog when it is cancelled, or skips showing the dialog if it is already cancelled.
 */
namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Microsoft.Extensions.DependencyInjection;
    using Prism.Common;
    using Prism.Services.Dialogs;

    [ExcludeFromCodeCoverage]
    public class MaterialDialogService : IDialogService
    {
        /// <summary>
        /// Parameter key for an optional CancellationToken. A default token is never cancelled and
        /// cannot be cancelled, so omitting it disables both checks.
        /// </summary>
        public const string CancellationToken = "CancellationToken";

        private readonly IServiceProvider _services;
        /// <summary>
        /// Item1 is the view type and Item2 the view model type.
        /// </summary>
        private readonly Dictionary<string, Tuple<Type, Type>> _dialogRegistry;

        public MaterialDialogService(IServiceProvider services, IReadOnlyDictionary<Type, Type> dialogRegistry)
        {
            _services = services;
            // Keys drop the namespace, so a view type ConfirmationDialogView is found as
            // "ConfirmationDialogView". Two views sharing a short name make ToDictionary throw.
            _dialogRegistry = dialogRegistry.ToDictionary(pair => pair.Key.Name, pair => Tuple.Create(pair.Key, pair.Value));
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogInternal(name, parameters, callback, false);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogInternal(name, parameters, callback, true);
        }

        /// <summary>
        /// Every dialog is hosted in the one registered IDialogWindow, so windowName is not used.
        /// </summary>
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ShowDialogInternal(name, parameters, callback, false);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ShowDialogInternal(name, parameters, callback, true);
        }

        private void ShowDialogInternal(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback, bool isModal)
        {
            CancellationToken cancellationToken = parameters.GetValue<CancellationToken>(CancellationToken);
            // A cancelled token reports None to the callback, and no window is created.
            if (cancellationToken.IsCancellationRequested)
            {
                callback?.Invoke(new DialogResult(ButtonResult.None));
                
                return;
            }

            IDialogWindow dialogWindow = CreateDialogWindow();

            if (_dialogRegistry.TryGetValue(dialogName, out Tuple<Type, Type> dr))
            {
                // The view must resolve to a FrameworkElement. A missing registration or a wrong
                // type reaches the throw.
                var content = _services.GetService(dr.Item1) as FrameworkElement;
                if (content == null)
                {
                    throw new NullReferenceException("A dialog's content must be a FrameworkElement");
                }

                var viewModel = _services.GetService(dr.Item2) as IDialogAware;
                if (viewModel == null)
                {
                    throw new NullReferenceException("A dialog's ViewModel must implement the IDialogAware interface");
                }

                // Wiring happens before content and OnDialogOpened, so the handlers exist by the
                // time the window is shown.
                ConfigureDialogWindowEvents(dialogWindow, viewModel, callback, cancellationToken);

                dialogWindow.Content = content;
                dialogWindow.DataContext = viewModel;

                // Runs OnDialogOpened with the caller's parameters after Content and DataContext
                // are in place.
                MvvmHelpers.ViewAndViewModelAction<IDialogAware>(viewModel, d => d.OnDialogOpened(parameters));
            }

            // The result is delivered only through the callback, not as a return value.
            if (isModal)
            {
                dialogWindow.ShowDialog();
            }
            else
            {
                dialogWindow.Show();
            }
        }

        private void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, IDialogAware viewModel, Action<IDialogResult> callback, CancellationToken cancellationToken)
        {
            // Stays null for tokens that cannot be cancelled, so the Dispose in
            // DialogWindowOnClosed is skipped.
            CancellationTokenRegistration? cancellationTokenRegistration = default;
            if (cancellationToken.CanBeCanceled)
            {
                cancellationTokenRegistration = cancellationToken.Register(dialogWindow.Close);
            }

            dialogWindow.Loaded += DialogWindowOnLoaded;
            dialogWindow.Closing += DialogWindowOnClosing;
            dialogWindow.Closed += DialogWindowOnClosed;
            
            // RequestClose is subscribed only once the window has loaded. Loaded then unsubscribes
            // itself, so this happens at most once.
            void DialogWindowOnLoaded(object o, RoutedEventArgs e)
            {
                dialogWindow.Loaded -= DialogWindowOnLoaded;
                viewModel.RequestClose += ViewModelOnRequestClose;
            }

            // The view model can veto every close, whether it comes from RequestClose, the token
            // or the host.
            void DialogWindowOnClosing(object o, System.ComponentModel.CancelEventArgs e)
            {
                if (!viewModel.CanCloseDialog())
                {
                    e.Cancel = true;
                }
            }

            // Detaches everything this method attached, plus the token registration, so none of it
            // outlives this dialog.
            void DialogWindowOnClosed(object o, EventArgs e)
            {
                dialogWindow.Closed -= DialogWindowOnClosed;
                dialogWindow.Closing -= DialogWindowOnClosing;
                viewModel.RequestClose -= ViewModelOnRequestClose;
                cancellationTokenRegistration?.Dispose();
                viewModel.OnDialogClosed();

                // A close not started by RequestClose leaves Result null. It gets a fresh
                // DialogResult, so the callback never receives null.
                if (dialogWindow.Result is null)
                {
                    dialogWindow.Result = new DialogResult();
                }

                callback?.Invoke(dialogWindow.Result);
            }
            
            // Stores the result before Close, so DialogWindowOnClosed passes it to the callback.
            void ViewModelOnRequestClose(IDialogResult result)
            {
                dialogWindow.Result = result;
                dialogWindow.Close();
            }
        }

        private IDialogWindow CreateDialogWindow()
        {
            return _services.GetRequiredService<IDialogWindow>();
        }
    }
}
