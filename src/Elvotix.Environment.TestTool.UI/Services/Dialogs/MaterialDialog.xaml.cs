/*
 * Implements Prism's dialog window contract on a Material Design DialogHost. Showing puts this
 * control into the host, and the session captured when the host opens is what Close ends. Closing
 * subscribers may veto a host close. Otherwise Closed is raised and the session is cleared.
 */
namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using MaterialDesignThemes.Wpf;
    using Prism.Services.Dialogs;

    [ExcludeFromCodeCoverage]
    public partial class MaterialDialog : IDialogWindow
    {
        /// <summary>
        /// Non-null only from the host's opened callback until a close that goes through.
        /// </summary>
        private DialogSession _currentSession;

        public MaterialDialog()
        {
            InitializeComponent();
        }

        public Window Owner { get; set; }

        public IDialogResult Result { get; set; }

        public event EventHandler Closed;

        public event CancelEventHandler Closing;

        public void Close()
        {
            // Close is valid only while a session is open and not yet ended.
            if (_currentSession == null) throw new InvalidOperationException("The dialog should be opened before closing.");
            if (_currentSession.IsEnded) throw new InvalidOperationException("The dialog is already closed.");

            _currentSession.Close();
        }

        public void Show()
        {
            ShowInternal();
        }

        public bool? ShowDialog()
        {
            // Returns without waiting for the dialog, so callers receive null, not a result.
            ShowInternal();

            return null;
        }

        private async void ShowInternal()
        {
            await DialogHost.Show(this, OnDialogOpened, OnDialogClosing);
        }

        private void OnDialogOpened(object sender, DialogOpenedEventArgs e)
        {
            _currentSession = e.Session;
        }

        private void OnDialogClosing(object sender, DialogClosingEventArgs e)
        {
            // The new arguments start out cancelled when the host's close was itself already
            // cancelled.
            var closingEventArgs = new CancelEventArgs(e.IsCancelled);
            Closing?.Invoke(this, closingEventArgs);

            if (closingEventArgs.Cancel)
            {
                // Keeps the host session open.
                e.Cancel();

                return;
            }

            Closed?.Invoke(this, EventArgs.Empty);

            _currentSession = null;
        }
    }
}
