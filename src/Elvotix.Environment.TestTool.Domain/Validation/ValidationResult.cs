using System.Collections.Generic;
using System.Linq;

namespace Elvotix.Environment.TestTool.Domain.Validation
{
    /// <summary>
    /// The failures of one validation; valid when there are none.
    /// </summary>
    public sealed class ValidationResult
    {
        public ValidationResult(IEnumerable<ValidationFailure> errors)
        {
            Errors = errors.ToArray();
        }

        public IReadOnlyCollection<ValidationFailure> Errors { get; }

        public bool IsValid => Errors.Count == 0;
    }
}
