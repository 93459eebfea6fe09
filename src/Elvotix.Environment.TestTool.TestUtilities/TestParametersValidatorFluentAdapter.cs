/*
 * Lets a FluentValidation validator for one concrete parameters type act as the domain's
 * ITestParameters validator, converting its failures into the domain's own result type.
 */
using System.Linq;
using FluentValidation;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;

namespace Elvotix.Environment.TestTool.TestUtilities
{
    public sealed class TestParametersValidatorFluentAdapter<TTestParameters> : ITestParametersValidator
        where TTestParameters : ITestParameters
    {
        private readonly AbstractValidator<TTestParameters> _validator;

        public TestParametersValidatorFluentAdapter(AbstractValidator<TTestParameters> validator)
        {
            _validator = validator;
        }

        public ValidationResult Validate(ITestParameters parameters)
        {
            // The cast throws InvalidCastException when the parameters are of a different type.
            var result = _validator.Validate((TTestParameters) parameters);
            // Each FluentValidation failure keeps only its property name, message and attempted
            // value.
            return new ValidationResult(result.Errors.Select(failure =>
                new ValidationFailure(failure.PropertyName, failure.ErrorMessage, failure.AttemptedValue)));
        }
    }
}
