namespace Elvotix.Environment.TestTool.Domain.Validation
{
    public sealed class ValidationFailure
    {
        /// <summary>
        /// AttemptedValue holds the rejected value as given and may be null.
        /// </summary>
        public ValidationFailure(string propertyName, string errorMessage, object attemptedValue)
        {
            PropertyName = propertyName;
            ErrorMessage = errorMessage;
            AttemptedValue = attemptedValue;
        }

        public string PropertyName { get; }

        public string ErrorMessage { get; }

        public object AttemptedValue { get; }
    }
}
