using System.Collections.Generic;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    /// <summary>
    /// Defines a dialog service dispatcher to list and retrieve "nested" <see cref="IDialogService"/> from a host <see cref="IDialogService"/>.
    /// </summary>
    public interface IDialogServiceDispatcher : IDialogService
    {
        /// <summary>
        /// An <see cref="IReadOnlyDictionary{TKey,TValue}"/> of all nested <see cref="IDialogService"/>.
        /// </summary>
        /// <remarks>
        /// <container class="header">A nested <see cref="IDialogService"/> can be registered with the <see cref="Register"/> method.</container>
        /// <container class="footer">A nested <see cref="IDialogService"/> can be deregistered with the <see cref="DeRegister"/> method.</container>
        /// </remarks>
        IReadOnlyDictionary<string, IDialogService> DialogServices { get; }

        /// <summary>
        /// Register a nested <see cref="IDialogService"/> specifying a name.
        /// </summary>
        /// <param name="name">The <see cref="IDialogService"/> name.</param>
        /// <param name="dialogService">The <see cref="IDialogService"/> to register.</param>
        /// <returns>An instance of the receiver <see cref="IDialogServiceDispatcher"/>.</returns>
        IDialogServiceDispatcher Register(string name, IDialogService dialogService);

        /// <summary>
        /// Deregister a nested <see cref="IDialogService"/> referenced by a specified name.
        /// </summary>
        /// <param name="name">The <see cref="IDialogService"/> name to deregister.</param>
        /// <returns>An instance of the receiver <see cref="IDialogServiceDispatcher"/>.</returns>
        IDialogServiceDispatcher DeRegister(string name);
    }
}
