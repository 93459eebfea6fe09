using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Microsoft.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Reporting.Pdf
{
    /// <summary>
    ///   Provides functionality to export a <see cref="TestSessionResult"/> to a PDF file.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class TestSessionPdfExporter : ITestSessionExporter
    {
        private readonly IApplicationInfo _applicationInfo;

        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        ///   Initializes a new instance of the <see cref="TestSessionPdfExporter"/> class.
        /// </summary>
        /// <param name="applicationInfo">According application info.</param>
        /// <param name="loggerFactory">The <see cref="ILoggerFactory"/> to create <see cref="ILogger{T}"/> instances.</param>
        public TestSessionPdfExporter(IApplicationInfo applicationInfo, ILoggerFactory loggerFactory)
        {
            _applicationInfo = applicationInfo ?? throw new ArgumentNullException(nameof(applicationInfo));
            _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        /// <inheritdoc />
        public string DisplayName => "PDF";

        /// <inheritdoc />
        public string Extension => ".pdf";

        /// <inheritdoc />
        public async Task ExportAsync(
            TestSessionResult result,
            System.IO.Stream stream,
            CancellationToken cancellationToken = default)
        {
            // A new builder is created for every export, so no report state carries over between
            // calls.
            var reportBuilder = new TestSessionPdfReportBuilder(result, _applicationInfo, _loggerFactory);
            // The document is disposed when the method returns, after it has been saved.
            using var pdfDocument = await reportBuilder.BuildReportAsync(cancellationToken);
            // Save writes synchronously into the caller's stream. The stream is left open, and
            // disposing it stays the caller's job.
            pdfDocument.Save(stream);
        }
    }
}
