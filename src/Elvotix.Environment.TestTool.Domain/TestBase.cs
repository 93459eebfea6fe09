using System;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Domain.Enums;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Elvotix.Environment.TestTool.Domain.Models;

namespace Elvotix.Environment.TestTool.Domain
{
    /// <summary>
    /// Base class of the tests. A test reports what it finds through the Add…Message helpers; the
    /// runner derives the outcome from the message types.
    /// </summary>
    public abstract class TestBase : ITest
    {
        private TestResponse _response = new TestResponse();
        private CancellationToken _cancellationToken;

        async Task<TestResponse> ITest.ExecuteAsync(CancellationToken cancellationToken)
        {
            var response = _response = new TestResponse();
            _cancellationToken = cancellationToken;

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                await ExecuteAsync(cancellationToken);
            }
            catch (Exception exception) when (IsCancelledException(exception))
            {
                AddAbortMessage("The test was cancelled.");
            }
            catch (Exception exception)
            {
                // The messages gathered so far travel with the failure.
                AddErrorMessage(exception.Message);
                throw new TestRunException(exception.Message, exception, response);
            }

            return response;
        }

        protected abstract Task ExecuteAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// True when the exception comes from cancelling this test's run, not from a timeout.
        /// </summary>
        protected bool IsCancelledException(Exception exception)
        {
            return exception is OperationCanceledException && _cancellationToken.IsCancellationRequested;
        }

        protected void AddMessage(TestMessageType type, string text, string title = null)
        {
            // Tasks of one test may report at the same time.
            lock (_response.Messages)
            {
                _response.Messages.Add(new TestResultMessage(type, text, title));
            }
        }

        protected void AddInformationalMessage(string text, string title = null) => AddMessage(TestMessageType.Information, text, title);

        protected void AddSuccessMessage(string text, string title = null) => AddMessage(TestMessageType.Success, text, title);

        protected void AddWarningMessage(string text, string title = null) => AddMessage(TestMessageType.Warning, text, title);

        protected void AddErrorMessage(string text, string title = null) => AddMessage(TestMessageType.Error, text, title);

        protected void AddAbortMessage(string text, string title = null) => AddMessage(TestMessageType.Abort, text, title);
    }
}
