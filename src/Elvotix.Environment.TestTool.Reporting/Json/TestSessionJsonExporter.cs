using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Domain.Execution.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Reporting.Json
{
	/// <summary>
	/// A test exporter that exports test results as a JSON file.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class TestSessionJsonExporter
		: ITestSessionExporter
	{
		/// <summary>
		/// The default <see cref="JsonSerializerSettings"/> used by the test session exporter when none are specified.
		/// </summary>
		public static readonly JsonSerializerSettings DefaultSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			Converters =
			{
				new StringEnumConverter(),
				new IsoDateTimeConverter()
			}
		};

		private readonly JsonSerializerSettings _settings;

		/// <inheritdoc />
		public string DisplayName => "JSON";

		/// <inheritdoc />
		public string Extension => ".json";

		/// <summary>
		/// Creates a new instance of <see cref="TestSessionJsonExporter"/>.
		/// </summary>
		public TestSessionJsonExporter()
			: this(DefaultSettings)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="TestSessionJsonExporter"/>.
		/// </summary>
		/// <param name="settings"></param>
		public TestSessionJsonExporter(JsonSerializerSettings settings)
		{
			// Passing null settings is rejected rather than falling back to DefaultSettings, which
			// only the parameterless constructor uses.
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		/// <inheritdoc />
		public async Task ExportAsync(TestSessionResult result, Stream stream, CancellationToken cancellationToken = default)
		{
			// The whole document is built as one string before anything is written, so a
			// serialization failure leaves the stream untouched.
			var resultJson = JsonConvert.SerializeObject(new TestSessionRunSummary(result), Formatting.Indented, _settings);

			// The final true leaves the caller's stream open after the writer is disposed;
			// disposing the writer flushes the text into it.
			await using var writer = new StreamWriter(stream, Encoding.UTF8, 1024, true);

			// The cancellation token is not observed during serialization or writing.
			await writer.WriteAsync(resultJson);
		}
	}
}
