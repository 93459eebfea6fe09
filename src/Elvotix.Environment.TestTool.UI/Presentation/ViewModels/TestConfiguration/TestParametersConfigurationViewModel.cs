/*
 * A dialog view model for editing a test case's parameters through a change tracker. Opening the
 * dialog reads the "TestCase" parameter, starts tracking its Parameters and exposes the tracker's
 * TestParameters for editing. Closing with OK keeps the changes only if they validate; any other
 * result discards them.
 */
using System;
using Elvotix.Environment.TestTool.Application.Parameters;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels.TestConfiguration
{
    public class TestParametersConfigurationViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Null until OnDialogOpened; the TestCase and EditableParameters getters do not check for
        /// this.
        /// </summary>
        private TestCase? _testCase;
        private ITestParameters? _editableParameters;
        private readonly ITestParametersChangeTrackerProvider _changeTrackerProvider;
        private ITestParametersChangeTracker? _changeTracker;

        public TestParametersConfigurationViewModel(ITestParametersChangeTrackerProvider changeTrackerProvider, IDialogService dialogService)
        {
            _changeTrackerProvider = changeTrackerProvider ?? throw new ArgumentNullException(nameof(changeTrackerProvider));
            // The file pickers are registered in the dialog dispatcher; file fields browse with the
            // open-file one.
            FileDialogService = (dialogService as IDialogServiceDispatcher)?.DialogServices[KnownDialogs.OpenFile] as IFileDialogService;
        }

        /// <summary>
        /// Null when the injected service is not an IDialogServiceDispatcher or its OpenFile entry
        /// is not an IFileDialogService.
        /// </summary>
        public IFileDialogService? FileDialogService { get; }

        public TestCase TestCase
        {
            get => _testCase!;
            private set => SetProperty(ref _testCase, value);
        }

        public ITestParameters EditableParameters
        {
            get => _editableParameters!;
            private set => SetProperty(ref _editableParameters, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // The caller must pass the test case under the "TestCase" key.
            TestCase = parameters.GetValue<TestCase>("TestCase");
            _changeTracker = _changeTrackerProvider.Track(TestCase.Parameters);
            EditableParameters = _changeTracker.TestParameters;
        }

        protected override void OnRequestClose(ButtonResult buttonResult)
        {
            if (buttonResult == ButtonResult.OK)
            {
                // When validation fails, base.OnRequestClose is skipped, so the dialog stays open
                // with the edits still tracked.
                if (!EditableParameters.Validate().IsValid)
                {
                    return;
                }

                _changeTracker!.AcceptChanges();
            }
            else
            {
                // Cancel, closing the window and every other non-OK result undo the edits.
                _changeTracker!.RejectChanges();
            }

            base.OnRequestClose(buttonResult);
        }
    }
}
