/*
 * Bindable export settings in which FilePath's extension follows the selected Exporter. Setting
 * either property calls UpdateFilePath, which rewrites FilePath through Path.ChangeExtension.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Common;

namespace Elvotix.Environment.TestTool.UI.Presentation.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class TestSessionResultExportOptions : BindableBase
    {
        private string? _filePath;
        private bool _openAfterExporting;
        private string? _customerName;
        private ITestSessionExporter? _exporter;

        public TestSessionResultExportOptions()
        {
            // New options start with opening the exported file turned on.
            OpenAfterExporting = true;
        }

        public string? FilePath
        {
            get => _filePath;
            set
            {
                // This runs only when the value actually changed and an exporter is selected, so a
                // path typed with no exporter keeps its extension.
                if (SetProperty(ref _filePath, value) && Exporter is not null)
                {
                    // Re-applies the exporter's extension after every change. The recursive set
                    // ends because the second ChangeExtension gives the same string.
                    UpdateFilePath();
                }
            }
        }

        public bool OpenAfterExporting
        {
            get => _openAfterExporting;
            set => SetProperty(ref _openAfterExporting, value);
        }

        public string? CustomerName
        {
            get => _customerName;
            set => SetProperty(ref _customerName, value);
        }

        public ITestSessionExporter? Exporter
        {
            get => _exporter;
            set
            {
                // Switching from an exporter with extension "html" to one with "pdf" turns
                // "report.html" into "report.pdf". A null FilePath stays null.
                if (SetProperty(ref _exporter, value))
                {
                    UpdateFilePath();
                }
            }
        }

        private void UpdateFilePath()
        {
            // When the exporter is cleared the extension is stripped once, for example
            // "report.html" becomes "report".
            FilePath = Path.ChangeExtension(FilePath, Exporter?.Extension);
        }
    }
}
