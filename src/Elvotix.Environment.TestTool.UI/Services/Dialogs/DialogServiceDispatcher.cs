/*
 * Routes Prism dialog requests to nested IDialogService instances chosen by dialog name, and is
 * itself an IDialogService. Services are added with Register, removed with DeRegister, and looked
 * up by each Show or ShowDialog call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    public sealed class DialogServiceDispatcher : IDialogServiceDispatcher
    {
        private readonly Dictionary<string, IDialogService> _dialogServices;

        public DialogServiceDispatcher()
        {
            _dialogServices = new Dictionary<string, IDialogService>();
            // A read-only wrapper over the live dictionary, so it reflects every later Register
            // and DeRegister.
            DialogServices = new ReadOnlyDictionary<string, IDialogService>(_dialogServices);
        }
        
        public IReadOnlyDictionary<string, IDialogService> DialogServices { get; }
        
        public IDialogServiceDispatcher Register(string name, IDialogService dialogService)
        {
            // The indexer replaces any service already registered under the same name. A null
            // service throws, and so does a null name, through the dictionary.
            _dialogServices[name] = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            return this;
        }

        public IDialogServiceDispatcher DeRegister(string name)
        {
            // Removing a name that was never registered does nothing.
            _dialogServices.Remove(name);
            return this;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            // The same name is used for the lookup and passed on to the nested service, which may
            // use it to pick the dialog.
            ResolveDialogService(name).Show(name, parameters, callback);
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ResolveDialogService(name).Show(name, parameters, callback, windowName);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ResolveDialogService(name).ShowDialog(name, parameters, callback);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ResolveDialogService(name).ShowDialog(name, parameters, callback, windowName);
        }
        
        private IDialogService ResolveDialogService(string name)
        {
            // An unknown name throws ArgumentException rather than silently showing nothing.
            if (!DialogServices.TryGetValue(name, out IDialogService dialogService))
            {
                throw new ArgumentException($"Cannot find the corresponding dialog service for '{name}'.");
            }

            return dialogService;
        }
    }
}
