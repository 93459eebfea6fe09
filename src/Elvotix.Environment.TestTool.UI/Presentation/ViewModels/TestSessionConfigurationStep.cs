/*
 * Drives the wizard step where the user picks which discovered tests to run. The first Assign
 * starts discovery on the thread pool and groups the cases into category view models. Back on the
 * UI thread, it hooks each case's IsSelected changes, preselects every case whose parameters
 * validate and fills AvailableTests. Those changes keep SelectedTestsCount current, which feeds
 * CanProceed and the run command's enabled state. Running validates the selected cases, saves the
 * parameters of all available cases and advances only when every selected case is valid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Discovery;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Commands;
using Prism.Common;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestSessionConfigurationStep : TestSessionWizardStep<TestSettings, IEnumerable<TestCaseViewModel>>
    {
        public TestSessionConfigurationStep(TestSessionWizard wizard, 
            ITestDiscoverer testDiscoverer,
            ITestSettingsUpdater settingsUpdater)
            : base(wizard)
        {
            _testDiscoverer = testDiscoverer ?? throw new ArgumentNullException(nameof(testDiscoverer));
            _settingsUpdater = settingsUpdater ?? throw new ArgumentNullException(nameof(settingsUpdater));
            AvailableTests = new ObservableCollection<TestCaseViewModel>();
            ConfigureParametersCommand = new DelegateCommand<TestCaseViewModel>(OnConfigureParametersCommandExecute, OnConfigureParametersCommandCanExecute);
            RunCommand = new DelegateCommand(OnRunCommandExecute, OnRunCommandCanExecute);
        }

        public ObservableCollection<TestCaseViewModel> AvailableTests { get; }

        public int SelectedTestsCount
        {
            get => _selectedTestsCount;
            set
            {
                if (SetProperty(ref _selectedTestsCount, value))
                {
                    // CanProceed is derived from this count, so the run command re-queries its
                    // enabled state whenever the count changes.
                    RunCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        public DelegateCommand<TestCaseViewModel> ConfigureParametersCommand { get; }

        public DelegateCommand RunCommand { get; }

        public override bool CanProceed => SelectedTestsCount > 0;

        public override bool Assign(TestSettings input)
        {
            // Discovery runs once per step instance; the flag is set as soon as the load starts,
            // so a second Assign during discovery does not start another one.
            if (!_isLoaded)
            {
                LoadAvailableTests(input);
                _isLoaded = true;
            }

            return true;
        }

        public override IEnumerable<TestCaseViewModel> GetResult() => GetSelectedTestCases();

        private void LoadAvailableTests(TestSettings testSettings)
        {
            IsLoading = true;

            // Discovery and grouping run off the UI thread, and the continuation is queued to the
            // synchronization context captured when this method runs, so Assign must be called on
            // the UI thread for the bound state to be updated there.
            Task.Run(async () =>
            {
                var testRequest = new TestDiscoveryRequest(testSettings);
                var testCases = (await _testDiscoverer.DiscoverAsync(testRequest)).TestCases;
                var testCaseCategories = new List<TestCaseCategoryViewModel>();

                // Create hierarchical test case categories.
                foreach (var testCaseGroup in testCases.GroupBy(testCase => testCase.TestInfo.Category))
                {
                    var testCaseCategory = new TestCaseCategoryViewModel(testCaseGroup.Key);
                    // Each case receives the category it belongs to, so its Category property
                    // points back at this node.
                    testCaseCategory.TestCases.AddRange(testCaseGroup.Select(testCase => new TestCaseViewModel(testCase, testCaseCategory)));
                    testCaseCategories.Add(testCaseCategory);
                }

                return testCaseCategories.SelectMany(d => d.TestCases);
            }).ContinueWith(task =>
                {
                    // A failed discovery ends the loading and is tried again on the next Assign.
                    if (task.IsFaulted)
                    {
                        _isLoaded = false;
                        IsLoading = false;
                        MessageQueue.Enqueue("Failed to discover tests", "OK", () => { }, true);
                        return;
                    }

                    var testCases = task.Result.ToArray();
                    foreach (var testCase in testCases)
                    {
                        // The handler is held weakly and filtered to IsSelected; it recounts the
                        // selections across AvailableTests.
                        PropertyChangedEventManager.AddHandler(testCase, OnTestCaseViewModelPropertyChanged, nameof(TestCaseViewModel.IsSelected));

                        // Non-parameterized cases always validate, so only parameterized cases
                        // with missing or invalid values start unchecked.
                        if (testCase.ValidateParameters())
                        {
                            testCase.IsSelected = true;
                        }
                    }

                    AvailableTests.AddRange(testCases);
                    // The handler calls fired by the preselection above counted an AvailableTests
                    // that did not yet hold these cases, so the count is refreshed once they are
                    // added.
                    UpdateSelectedTestsCount();
                    IsLoading = false;
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        private TestCaseViewModel[] GetSelectedTestCases() => AvailableTests.Where(model => model.IsSelected).ToArray();

        private void OnTestCaseViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateSelectedTestsCount();

        private void UpdateSelectedTestsCount() => SelectedTestsCount = GetSelectedTestCases().Length;

        private void SaveTestParameters()
        {
            try
            {
                // All available cases are saved, not only the selected ones; a save failure only
                // shows a message.
                _settingsUpdater.UpdateTestCases(AvailableTests.Select(vm => vm.TestCase));
            }
            catch (Exception)
            {
                MessageQueue.Enqueue("Failed to save test parameters configuration", "OK", () => { }, true);
            }
        }

        /// <summary>
        /// Disabled for a null row and for tests without parameters.
        /// </summary>
        private bool OnConfigureParametersCommandCanExecute(TestCaseViewModel model) => model is not null && model.IsParameterized;

        private void OnConfigureParametersCommandExecute(TestCaseViewModel model)
        {
            var parameters = new DialogParameters()
                             {
                                 { "TestCase", model.TestCase },
                             };

            // Validation runs first whatever the dialog result, so the row's error message is
            // refreshed even on cancel; the test is checked only on OK with valid parameters.
            DialogService.Show(KnownDialogs.TestParametersConfiguration, parameters, result =>
            {
                if (model.ValidateParameters() &&
                    result.Result == ButtonResult.OK)
                {
                    model.IsSelected = true;
                }
            });
        }

        private bool OnRunCommandCanExecute() => Wizard.CanGoNext;

        private void OnRunCommandExecute()
        {
            // Every selected case is validated before the check below, so each invalid row shows
            // its own message rather than stopping at the first.
            var testCases = GetSelectedTestCases();
            foreach (var testCase in testCases)
            {
                testCase.ValidateParameters();
            }

            if (testCases.All(testCase => testCase.IsValid))
            {
                // A failed save shows a message but does not stop the wizard from advancing.
                SaveTestParameters();
                Wizard.GoNext();
            }
            else
            {
                MessageQueue.Enqueue("Some test parameters are missing or invalid. Please fix them before running.", "OK", () => { }, true);
            }
            
        }

        private readonly ITestDiscoverer _testDiscoverer;
        private readonly ITestSettingsUpdater _settingsUpdater;
        private int _selectedTestsCount;
        private bool _isLoading;
        private bool _isLoaded;
    }
}
