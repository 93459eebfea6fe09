using System.Threading.Tasks;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    /// <summary>
    /// Defines a file dialog service to manage file browsing dialogs.
    /// </summary>
    public interface IFileDialogService : IDialogService
    {
        /// <summary>
        /// Show a file browsing dialog box asynchronously.
        /// </summary>
        /// <param name="parameters">The <see cref="IDialogParameters"/> to be passed to the dialog view or view-model (depending on your implementation).</param>
        /// <returns>The awaitable result of the dialog.</returns>
        Task<IDialogResult> BrowseAsync(IDialogParameters parameters);
    }
}
