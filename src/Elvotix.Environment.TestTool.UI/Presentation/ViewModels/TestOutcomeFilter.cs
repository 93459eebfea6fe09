/*
 * Filters test case rows by the outcome of their result, with a null Outcome letting every row
 * through.
 */
using Elvotix.Environment.TestTool.Domain.Execution.Enums;
using Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public sealed class TestOutcomeFilter : CollectionViewSourceFilterBase<TestCaseViewModel>
    {
        public TestOutcome? Outcome
        {
            get => _outcome;
            set
            {
                if (SetProperty(ref _outcome, value))
                {
                    // Each real change of Outcome calls the base's OnRefresh; assigning the same
                    // value again does nothing.
                    OnRefresh();
                }
            }
        }

        protected override bool Match(TestCaseViewModel? item)
        {
            // When an outcome is set, a row whose item, test case or result is null compares as
            // null and is filtered out.
            return Outcome is not null
                ? item?.TestCase?.Result?.Outcome == Outcome
                : true;
        }

        private TestOutcome? _outcome;
    }
}
