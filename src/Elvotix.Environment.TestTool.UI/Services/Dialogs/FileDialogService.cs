/*
 * Adapts a Win32 file picker to Prism's IDialogService. Every Show and ShowDialog overload ends in
 * the same modal call, and the dialog name and window name are ignored. Subclasses supply the
 * concrete FileDialog. The string constants are the parameter keys used both to set up the picker
 * and to return the chosen file name.
 */
using Prism.Regions;
using Prism.Services.Dialogs;
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    [ExcludeFromCodeCoverage]
    public abstract class FileDialogService : IFileDialogService
    {
        #region IDialogService

        /// <summary>
        /// Show is made modal too, because the picker can only be shown modally.
        /// </summary>
        void IDialogService.Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ((IDialogService)this).ShowDialog(name, parameters, callback);
        }

        /// <summary>
        /// A file picker needs no hosting window, so windowName is not used.
        /// </summary>
        void IDialogService.Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ((IDialogService)this).ShowDialog(name, parameters, callback);
        }

        void IDialogService.ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
        {
            ((IDialogService)this).ShowDialog(name, parameters, callback);
        }

        void IDialogService.ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            FileDialog fileDialog = CreateFileDialog();

            if (fileDialog == null)
            {
                // A subclass returning null from CreateFileDialog is reported here, before any
                // parameters are applied.
                throw new InvalidOperationException();
            }

            InitializeFileDialog(fileDialog, parameters);
            
            bool? result = fileDialog.ShowDialog();
            // Maps the picker's nullable result: true becomes OK, false becomes Cancel and null
            // becomes None.
            ButtonResult buttonResult = result == null ? ButtonResult.None :
                                        result.Value ? ButtonResult.OK :
                                        ButtonResult.Cancel;

            // The file name is returned under FileName whatever the button was, including after a
            // cancel.
            DialogParameters dialogParameters = new DialogParameters
            {
                { FileName, fileDialog.FileName }
            };

            DialogResult dialogResult = new DialogResult(buttonResult, dialogParameters);
            
            callback?.Invoke(dialogResult);
        }

        #endregion

        #region IFileDialogService

        public Task<IDialogResult> BrowseAsync(IDialogParameters parameters)
        {
            TaskCompletionSource<IDialogResult> taskCompletionSource = new TaskCompletionSource<IDialogResult>();

            ((IDialogService)this).ShowDialog(string.Empty, parameters, _ =>
            {
                taskCompletionSource.TrySetResult(_);
            });

            return taskCompletionSource.Task;
        }

        #endregion

        #region Helpers

        protected abstract FileDialog CreateFileDialog();
        
        protected virtual void InitializeFileDialog(FileDialog fileDialog, IDialogParameters parameters)
        {
            // FileName is applied unconditionally, and the other keys only when they are present.
            string fileName = parameters.GetValue<string>(FileName);

            fileDialog.FileName = fileName;
            
            if (parameters.TryGetValue(Filter, out string filter))
            {
                fileDialog.Filter = filter;
            }

            if (parameters.TryGetValue(FilterIndex, out int filterIndex))
            {
                fileDialog.FilterIndex = filterIndex;
            }

            if (parameters.TryGetValue(Title, out string title))
            {
                fileDialog.Title = title;
            }

            // Without an InitialDirectory key, the picker opens in the folder of the file name.
            // For example, C:\data\report.csv gives C:\data, and a null file name gives null.
            fileDialog.InitialDirectory = parameters.TryGetValue(InitialDirectory, out string initialDirectory) ? initialDirectory : Path.GetDirectoryName(fileName);
        }

        /// <summary>
        /// Each key equals its own name, for example FileName is "FileName".
        /// </summary>
        public const string FileName = nameof(FileName);
        public const string Filter = nameof(Filter);
        public const string FilterIndex = nameof(FilterIndex);
        public const string InitialDirectory = nameof(InitialDirectory);
        public const string Title = nameof(Title);

        #endregion
    }
}
