/*
 * Drives the wizard's last step, which shows the results of a run, filters them by outcome, opens
 * a test's details and exports a report. ShowExportDialog collects options through a dialog, then
 * ExportAsync renders the report in memory on the thread pool and writes it to the chosen file. A
 * successful export sets _wasExported, which Assign clears. CanCloseAsync uses that flag to offer
 * saving before the window closes, and the re-run command passes through the same check before
 * restarting the wizard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Platform.IO;
using Elvotix.Environment.TestTool.UI.Common;
using Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard;
using Elvotix.Environment.TestTool.UI.Presentation.Models;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestSessionResultStep : TestSessionWizardStep<TestSessionResultViewModel, TestSessionResultViewModel>, ICloseConfirmation
    {
        public TestSessionResultStep(TestSessionWizard wizard, IFileOpener fileOpener)
            : base(wizard)
        {
            _fileOpener = fileOpener ?? throw new ArgumentNullException(nameof(fileOpener));

            Filter = new TestOutcomeFilter();
            ShowDetailsCommand = new DelegateCommand<TestCaseViewModel>(OnShowDetailsCommandExecute, OnShowDetailsCommandCanExecute);
            ExportCommand = new DelegateCommand(OnExportCommandExecute, OnExportCommandCanExecute);
            ReRunCommand = new DelegateCommand(OnReRunCommandExecute, OnReRunCommandCanExecute);
        }

        public TestSessionResultViewModel ViewModel
        {
            get; private set;
        }

        public TestSessionResult TestSessionResult => ViewModel.TestSessionResult;

        public IEnumerable<TestCaseViewModel> TestCases => ViewModel.TestCases;

        public TestCaseViewModel? SelectedTestCase
        {
            get => _selectedTestCase;
            set => SetProperty(ref _selectedTestCase, value);
        }

        public bool IsTestDetailsShown
        {
            get => _isTestDetailsShown;
            set => SetProperty(ref _isTestDetailsShown, value);
        }

        public TestOutcomeFilter Filter { get; }

        /// <summary>
        /// Nothing follows this step, so the wizard cannot proceed from it.
        /// </summary>
        public override bool CanProceed => false;

        public override bool IsLastStep => true;

        public DelegateCommand<TestCaseViewModel> ShowDetailsCommand { get; }

        public DelegateCommand ExportCommand { get; }

        public DelegateCommand ReRunCommand { get; }

        public override TestSessionResultViewModel GetResult() => ViewModel;

        public override bool Assign(TestSessionResultViewModel input)
        {
            // Each new result set starts with the details pane closed and counts as not yet
            // exported.
            IsTestDetailsShown = false;
            ViewModel = input;
            _wasExported = false;
            return true;
        }

        public async Task<bool> CanCloseAsync()
        {
            if (!_wasExported) // If the test report was not exported, ask if the user wants to save it.
            {
                // The confirmation has three outcomes: null cancels closing, true asks for an
                // export first and false closes without saving.
                var dialogResult = await DialogService.ShowConfirmationAsync("Confirmation", "Do you want to save test results?", true);
                if (dialogResult is null)
                {
                    return false; // User doesn't want to close the window.
                }

                if (dialogResult == true)
                {
                    if (!await ShowExportDialog()) // Export canceled by user.
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private async Task ExportAsync(TestSessionResult result, TestSessionResultExportOptions options)
        {
            var file = new FileInfo(options.FilePath);

            var exporter = options.Exporter;
            // Without an exporter nothing is written and the target file is left untouched.
            if (exporter is null)
            {
                return;
            }

            await using var memoryStream = new MemoryStream();
            await exporter.ExportAsync(result, memoryStream);

            // Rewinds the buffer so the copy below starts at the first byte of the report.
            memoryStream.Seek(0, SeekOrigin.Begin);

            // The existing file is deleted only once the report is built, so a missing or failing
            // exporter leaves it in place.
            if (file.Exists)
            {
                file.Delete(); // user already confirmed to overwrite
            }

            // OpenWrite creates the file anew after the delete above, so no bytes of an older,
            // longer file remain.
            await using var fileStream = file.OpenWrite();
            await memoryStream.CopyToAsync(fileStream);

            // Either opens the file at once or offers an OPEN action on the message.
            if (options.OpenAfterExporting)
            {
                _fileOpener.Open(file.FullName);
            }
            else
            {
                MessageQueue.Enqueue($"Test execution results were exported to file: '{file.Name}'", "OPEN", () =>
                {
                    _fileOpener.Open(file.FullName);
                }, true);
            }
        }

        private async Task<bool> ShowExportDialog()
        {
            var testSession = TestSessionResult.TestSession;
            // The default path resolves the session name against the current working directory, so
            // a session named Run1 becomes Run1 under that directory.
            var options = new TestSessionResultExportOptions
                          {
                              FilePath = new FileInfo(testSession.Name ?? "").FullName,
                              CustomerName = testSession.Details.CustomerName
                          };

            var parameters = new DialogParameters()
                             {
                                 { "Options", options },
                             };

            var dialogResult = await DialogService.ShowAsync(KnownDialogs.TestSessionResultExport, parameters);
            // Any result other than OK counts as a cancel, which makes CanCloseAsync keep the
            // window open.
            if (dialogResult.Result != ButtonResult.OK)
            {
                return false;
            }

            try
            {
                // The possibly edited customer name is written back to the session before
                // exporting, so the report uses it.
                testSession.Details.CustomerName = options.CustomerName;

                using (BusyIndicator.Busy())
                {
                    // The busy indicator is released when the using block ends, whether the export
                    // finishes or throws.
                    await Task.Run(() => ExportAsync(TestSessionResult, options));
                }

                // Set only after a successful export with an exporter; a failed export leaves the
                // flag false and returns false, so closing stops and the results are kept.
                _wasExported = options.Exporter is not null;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                MessageQueue.Enqueue($"Cannot access the file {options.FilePath}. " +
                    $"You may not have the appropriate permissions or the file is being used by another program.", "OK", () => { }, true);
                return false;
            }

            return true;
        }

        private bool OnShowDetailsCommandCanExecute(TestCaseViewModel testCase) => testCase is not null;

        private void OnShowDetailsCommandExecute(TestCaseViewModel testCase)
        {
            SelectedTestCase = testCase;
            IsTestDetailsShown = true;
        }

        private bool OnExportCommandCanExecute() => TestSessionResult is not null;

        /// <summary>
        /// The returned flag is ignored here; only CanCloseAsync acts on it.
        /// </summary>
        private async void OnExportCommandExecute() => await ShowExportDialog();

        private bool OnReRunCommandCanExecute() => TestSessionResult is not null;

        private async void OnReRunCommandExecute()
        {
            // Re-running replaces the current results, so the same save-before-close prompt is
            // shown first, and a cancelled prompt keeps this step.
            if (await CanCloseAsync())
            {
                Wizard.Start();
            }
        }

        private readonly IFileOpener _fileOpener;
        private TestCaseViewModel? _selectedTestCase;
        private bool _isTestDetailsShown;
        private bool _wasExported;
    }
}
