/*
 * Pairs the test cases that were run with the session result they produced, as the result step's
 * input and output; both are required and fixed at construction, and a null for either one throws
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.UI.Common.Presentation;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public class TestSessionResultViewModel : ViewModelBase
    {
        public TestSessionResultViewModel(IEnumerable<TestCaseViewModel> testCases, TestSessionResult testSessionResult)
        {
            TestCases = testCases ?? throw new ArgumentNullException(nameof(testCases));
            TestSessionResult = testSessionResult ?? throw new ArgumentNullException(nameof(testSessionResult));
        }

        public IEnumerable<TestCaseViewModel> TestCases { get; }

        public TestSessionResult TestSessionResult { get; }
    }
}
