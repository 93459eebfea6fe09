namespace Elvotix.Environment.TestTool.Reporting.Excel
{
	/// <summary>
	/// Options for the <see cref="TestSessionExcelExporter"/>.
	/// </summary>
	public sealed class TestSessionExcelExporterOptions
	{
		/// <summary>
		/// Creates a new instance of <see cref="TestSessionExcelExporterOptions"/>.
		/// </summary>
		public TestSessionExcelExporterOptions()
		{
			// The legend is shown at the bottom of the summary chart by default; setting false
			// hides it entirely.
			ShowLegend = true;
		}

		/// <summary>
		/// Whether to show the legend in the Excel file.
		/// </summary>
		public bool ShowLegend { get; set; }
	}
}
