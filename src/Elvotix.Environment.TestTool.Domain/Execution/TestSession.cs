/*
 * Holds a named, observable test run: its cases sorted by Order at construction, the environment
 * details captured when it is created, and a state that starts at Created and notifies on change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.Domain.Execution.Models;

namespace Elvotix.Environment.TestTool.Domain.Execution
{
    public class TestSession : BindableBase
    {
        private TestSessionState _state;

        public TestSession(string name) : this(name, Enumerable.Empty<TestCase>()) { }

        public TestSession(string name, IEnumerable<TestCase> testSuite)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            // Order is read only here: later Order changes or Add calls do not re-sort the list,
            // and a null suite throws ArgumentNullException.
            TestSuite = new List<TestCase>(testSuite?.OrderBy(testCase => testCase.Order)
                                                    ?? throw new ArgumentNullException(nameof(testSuite)));

            Details = new TestSessionDetails();
            State = TestSessionState.Created;
        }

        public string Name { get; }

        public TestSessionState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public ICollection<TestCase> TestSuite { get; }

        public TestSessionDetails Details { get; }
    }
}
