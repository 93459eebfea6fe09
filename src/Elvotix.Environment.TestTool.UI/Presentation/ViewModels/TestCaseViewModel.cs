/*
 * Wraps one discovered test case for selection and display, exposing its info as read-only text
 * and holding a parameter validation message whose emptiness defines IsValid; Category points back
 * to the owning category view model.
 */
using System;
using Elvotix.Environment.TestTool.Domain.Execution;
using Elvotix.Environment.TestTool.UI.Common.Presentation;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public class TestCaseViewModel : ViewModelBase
    {
        public TestCaseViewModel(TestCase testCase, TestCaseCategoryViewModel category)
        {
            TestCase = testCase ?? throw new ArgumentNullException(nameof(testCase));
            Category = category ?? throw new ArgumentNullException(nameof(category));
        }

        public TestCase TestCase { get; }

        public string? Title => TestCase.TestInfo.Title;

        public string? Description => TestCase.TestInfo.Description;

        public string? Warning => TestCase.TestInfo.Warning;

        public bool IsParameterized => TestCase.TestInfo.IsParameterized;

        public TestCaseCategoryViewModel Category { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Null, empty and whitespace messages all count as valid, so clearing the message to
        /// string.Empty marks the test valid.
        /// </summary>
        public bool IsValid => string.IsNullOrWhiteSpace(ErrorMessage);

        public string? ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    // IsValid has no backing field, so its change is announced whenever the
                    // message changes.
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public bool ValidateParameters()
        {
            // Clears any earlier message first, so a test that now passes, or has no parameters,
            // shows no stale error.
            ErrorMessage = string.Empty;

            if (!TestCase.TestInfo.IsParameterized)
            {
                return true;
            }

            var validationResult = TestCase.Parameters.Validate();
            if (!validationResult.IsValid)
            {
                ErrorMessage = "Missing or invalid test parameters";
            }

            return validationResult.IsValid;
        }

        private bool _isSelected;
        private string? _errorMessage;
    }
}
