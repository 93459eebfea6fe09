/*
 * Main window. It takes its view model and its main content, the test session view, from the
 * service provider, and controls how the window closes. When the content or its view model offers
 * a close confirmation, the first close is cancelled and the confirmation is awaited. A positive
 * answer then closes the window again, and the second pass goes straight through. Close attempts
 * are refused while a dialog host is open or while a confirmation is still pending.
 */
namespace Elvotix.Environment.TestTool.UI.Presentation.Views
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Common;
    using Common.Presentation;
    using Controls;
    using Microsoft.Extensions.DependencyInjection;
    using Prism.Common;
    using ViewModels;

    [ExcludeFromCodeCoverage]
    public partial class ShellView : ElvotixWindow, IShellView
    {
        /// <summary>
        /// True only around the repeated Close call, so the nested OnClosing skips every check.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Blocks further close attempts while CanCloseAsync is running.
        /// </summary>
        private bool _awaitingConfirmation;

        public ShellView(IServiceProvider services)
        {
            InitializeComponent();

            DataContext = services.GetRequiredService<ShellViewModel>();

            var testSessionView = services.GetRequiredService<TestSessionView>();
            MainContent.Content = testSessionView;
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            if (_closing)
            {
                return;
            }

            // A dialog is open inside the window, so closing is refused until it is dismissed.
            if (DialogHost.IsOpen)
            {
                e.Cancel = true;
                return;
            }

            if (_awaitingConfirmation)
            {
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);

            ICloseConfirmation closeConfirmation = MvvmHelpers.GetImplementerFromViewOrViewModel<ICloseConfirmation>(MainContent.Content);
            if (!(closeConfirmation is null))
            {
                // Set before the first await, because the window reads Cancel as soon as the
                // handler returns.
                e.Cancel = true;

                // Lets the current close finish as cancelled before the confirmation runs and
                // Close is called again.
                await Task.Yield();

                bool close;
                try
                {
                    _awaitingConfirmation = true;
                    
                    close = await closeConfirmation.CanCloseAsync();
                }
                finally
                {
                    _awaitingConfirmation = false;
                }

                if (close)
                {
                    try
                    {
                        _closing = true;
                        Close();
                    }
                    finally
                    {
                        _closing = false;
                    }
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        void IShellView.Show()
        {
            base.Show();
        }
    }
}
