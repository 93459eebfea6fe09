namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Humanizer;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Attributes;
    using Elvotix.Environment.TestTool.Domain.Enums;
    using Microsoft.Extensions.Logging;

    /// <summary>
    ///     Represents a test which checks the version of Internet Information Services (IIS) and the enabled features.
    /// </summary>
    [TestInfo("IIS", Description = "Checks the version of Internet Information Services (IIS) and enabled features")]
    public sealed class IISTest : TestBase
    {
        private readonly ILogger<IISTest> _logger;
        private readonly IIISDetector     _iisDetector;

        /// <summary>
        ///     Initializes a new instance of the <see cref="IISTest" /> class.
        /// </summary>
        /// <param name="logger">An instance of the <see cref="ILogger{IISTest}" /> logger.</param>
        public IISTest(ILogger<IISTest> logger) : this(logger, new IISDetector()) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="IISTest" /> class.
        /// </summary>
        /// <param name="logger">An instance of the <see cref="ILogger{IISTest}" /> logger.</param>
        /// <param name="iisDetector">An instance of the <see cref="IIISDetector" /> interface.</param>
        public IISTest(ILogger<IISTest> logger, IIISDetector iisDetector)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _iisDetector = iisDetector ?? throw new ArgumentNullException(nameof(iisDetector));
        }

        /// <summary>
        ///     Perform the actual work of the test.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                IISInfo installedIIS = _iisDetector.GetInstalledIIS();

                // A null result means no usable IIS version was found in the registry, and this is
                // reported as not installed.
                if (installedIIS == null)
                {
                    AddWarningMessage("Not installed", "IIS");

                    return Task.CompletedTask;
                }

                StringBuilder messageBuilder = new StringBuilder().AppendLine($"Version: {installedIIS.Version}");
                IISFeature[]  features       = installedIIS.Features;

                if (features.Length == 0)
                {
                    messageBuilder.Append("No enabled IIS features found");
                }
                else
                {
                    // Humanize turns each enum name into readable text for display.
                    messageBuilder.AppendLine("Enabled IIS Features:")
                                  .Append(String.Join(Environment.NewLine, features.Select(feature => $" - {feature.Humanize()}")));
                }

                // The result is a success only when the W3SVC feature is enabled. Any other set of
                // features, even a non-empty one, produces a warning.
                bool isIISWorking = features.Contains(IISFeature.W3SVC);
                AddMessage(isIISWorking ? TestMessageType.Success : TestMessageType.Warning,
                           messageBuilder.ToString(),
                           "IIS");
            }
            catch (Exception exception) when (!IsCancelledException(exception))
            {
                string error = "Failed to detect the enabled features of IIS.";
                AddErrorMessage($"{error}{Environment.NewLine}{exception.Message}");
                _logger.LogWarning(exception, error);
            }

            return Task.CompletedTask;
        }
    }
}
