using Prism.Services.Dialogs;
using System.Collections.Generic;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    /// <summary>
    /// A dialog service that forwards to other services chosen by dialog name.
    /// </summary>
    public interface IDialogServiceDispatcher : IDialogService
    {
        IReadOnlyDictionary<string, IDialogService> DialogServices { get; }

        IDialogServiceDispatcher Register(string name, IDialogService dialogService);

        IDialogServiceDispatcher DeRegister(string name);
    }
}
