/*
 * A wizard step that runs the chosen test cases. Assign copies them into TestCases and starts a
 * TestSession on ITestSessionRunner at once. While the run goes on, handlers on each TestCase's
 * State count completions, and CancelCommand or a confirmed window close cancels the run's token.
 * When the run task ends, a continuation on the UI context unhooks the handlers, stores the
 * result, clears IsRunning, cancels any open close prompt and advances the wizard. GetResult packs
 * the test cases with that stored result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Execution;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.UI.Common;
using Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Commands;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestSessionRunStep
        : TestSessionWizardStep<IEnumerable<TestCaseViewModel>, TestSessionResultViewModel>, ICloseConfirmation
    {
        private readonly ITestSessionRunner _sessionRunner;
        /// <summary>
        /// Created anew by each run in RunTestCases.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Cancelled when a run ends, so a close prompt still open at that moment is dismissed.
        /// </summary>
        private CancellationTokenSource? _closeConfirmationDialogCancellationTokenSource;
        /// <summary>
        /// Null until a run has finished.
        /// </summary>
        private TestSessionResult? _testSessionResult;
        private int _completedTestsCount;
        private bool _isRunning;
        /// <summary>
        /// Numbers the sessions: the first run is "Session_1", the next "Session_2".
        /// </summary>
        private int _runCount;

        public TestSessionRunStep(TestSessionWizard wizard, ITestSessionRunner sessionRunner)
            : base(wizard)
        {
            _sessionRunner = sessionRunner ?? throw new ArgumentNullException(nameof(sessionRunner));

            TestCases = new ObservableCollection<TestCaseViewModel>();
            CancelCommand = new DelegateCommand(OnCancelCommandExecute, OnCancelCommandCanExecute);
        }

        public ObservableCollection<TestCaseViewModel> TestCases { get; }

        public int CompletedTestsCount
        {
            get => _completedTestsCount;
            private set => SetProperty(ref _completedTestsCount, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            private set
            {
                if (SetProperty(ref _isRunning, value))
                {
                    // Cancel is enabled only while a run is in progress.
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand CancelCommand { get; }

        public override bool Assign(IEnumerable<TestCaseViewModel> input)
        {
            // The input is read once, so the list shown and the list run are the same array.
            var testCases = input.ToArray();

            TestCases.Clear();
            TestCases.AddRange(testCases);

            // The run is started without being awaited. Assign returns at once, and the wizard
            // moves on later from the continuation.
            RunTestCases(testCases);

            return true;
        }

        public override TestSessionResultViewModel GetResult() => new TestSessionResultViewModel(TestCases, _testSessionResult);

        /// <summary>
        /// If no run is active it returns true at once. While a run is active it asks the user: yes
        /// requests cancellation and returns true, no returns false.
        /// </summary>
        public async Task<bool> CanCloseAsync()
        {
            if (IsRunning)
            {
                _closeConfirmationDialogCancellationTokenSource = new CancellationTokenSource();

                if (await Wizard.DialogService.ShowConfirmationAsync(
                    "Confirmation",
                    "Do you want to stop test(s) running and close the window?",
                    _closeConfirmationDialogCancellationTokenSource.Token))
                {
                    // Cancellation is only requested here; IsRunning is cleared later by the run's
                    // continuation.
                    CancelRunning();
                    return true;
                }

                return false;
            }

            return true;
        }

        private void RunTestCases(TestCaseViewModel[] testCases)
        {
            // Resets the counter for a new run.
            CompletedTestsCount = 0;

            IsRunning = true;

            _cancellationTokenSource = new CancellationTokenSource();

            var testSuite = testCases.Select(t => t.TestCase).ToArray();

            // Subscribing before the run starts means no State change during the run is missed.
            HookTestCasesPropertyChanged(testSuite);

            var session = new TestSession($"Session_{++_runCount}", testSuite);

            _sessionRunner
                .RunAsync(session, _cancellationTokenSource.Token)
                .ContinueWith(task =>
                {
                    UnhookTestCasesPropertyChanged(testSuite);

                    _testSessionResult = task.Result;

                    IsRunning = false;

                    _closeConfirmationDialogCancellationTokenSource?.Cancel();

                    Wizard.GoNext();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void CancelRunning()
        {
            if (!IsRunning)
            {
                return;
            }

            // IsRunning being true means RunTestCases has already created this source.
            _cancellationTokenSource!.Cancel();

            CancelCommand.RaiseCanExecuteChanged();
        }

        private void UnhookTestCasesPropertyChanged(IEnumerable<TestCase> testCases)
        {
            foreach (var testCase in testCases)
            {
                PropertyChangedEventManager.RemoveHandler(testCase, OnTestCasePropertyChanged, nameof(TestCase.State));
            }
        }

        private void HookTestCasesPropertyChanged(IEnumerable<TestCase> testCases)
        {
            foreach (var testCase in testCases)
            {
                // PropertyChangedEventManager holds the step weakly and delivers only changes to
                // State.
                PropertyChangedEventManager.AddHandler(testCase, OnTestCasePropertyChanged, nameof(TestCase.State));
            }
        }

        private void OnTestCasePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var testCase = (TestCase) sender!;
            if (testCase.State == TestRunState.Completed)
            {
                // Counts only transitions into Completed; a test that reports Completed twice would
                // be counted twice.
                CompletedTestsCount++;
            }
        }

        private bool OnCancelCommandCanExecute() => IsRunning;

        private void OnCancelCommandExecute() => CancelRunning();
    }
}
