/*
 * Represents one schedulable test: its reflected TestInfo, an execution Order, optional
 * parameters, run state and result, with changes raised through BindableBase's SetProperty.
 * Parameters must be of the exact type the test declares and are locked while the case is Pending
 * or InProgress. A result is accepted only if it was built for this same case instance.
 */
using System;
using System.Diagnostics;
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;

namespace Elvotix.Environment.TestTool.Domain.Execution
{
    [DebuggerDisplay("{TestInfo.Id}")]
    public class TestCase : BindableBase
    {
        private ITestParameters _parameters;
        private TestRunState _state;
        private TestCaseResult _result;

        /// <summary>
        /// Builds TestInfo from the type, which throws ArgumentException when the type is abstract
        /// or not an ITest.
        /// </summary>
        public TestCase(Type testType) : this(new TestInfo(testType)) { }

        public TestCase(TestInfo testInfo)
        {
            TestInfo = testInfo ?? throw new ArgumentNullException(nameof(testInfo));
            State = TestRunState.None;
        }

        public TestInfo TestInfo { get; }

        /// <summary>
        /// Order is used to define execution plan
        /// </summary>
        public int Order { get; set; }

        public ITestParameters Parameters
        {
            get => _parameters;
            set
            {
                // Null clears parameters and skips the type check; otherwise the runtime type must
                // equal ParametersType exactly, so a subclass instance is rejected, and any value
                // is rejected for an unparameterized test whose ParametersType is null.
                if (value != null)
                {
                    var type = value.GetType();
                    if (TestInfo.ParametersType != type)
                        throw new ArgumentException($"Provided '{type}' doesn't match test parameters type '{TestInfo.ParametersType}'.", nameof(Parameters));
                }

                // Runs after the type check, so a mismatched type still reports ArgumentException
                // even during a run.
                if (State == TestRunState.Pending || State == TestRunState.InProgress)
                    throw new InvalidOperationException("Changing of parameters is not allowed while test case is being run.");

                SetProperty(ref _parameters, value);
            }
        }

        public TestRunState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public TestCaseResult Result
        {
            get => _result;
            set
            {
                // Compares by reference: the result's TestCase must be this very instance; null is
                // allowed and clears the result.
                if (value != null && value.TestCase != this)
                    throw new ArgumentException("Provided result is already assigned to another test case.", nameof(Result));

                SetProperty(ref _result, value);
            }
        }
    }
}
