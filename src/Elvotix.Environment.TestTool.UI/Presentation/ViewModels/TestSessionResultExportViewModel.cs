/*
 * Backs the export dialog by listing the injected exporters, holding the options object handed in
 * by the caller and preselecting an exporter when the dialog opens. FileDialogService gives the
 * view a save-file picker when the dialog service can supply one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvotix.Environment.TestTool.Application.Reporting;
using Elvotix.Environment.TestTool.Reporting.Pdf;
using Elvotix.Environment.TestTool.UI.Presentation.Models;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Presentation.ViewModels
{
    public class TestSessionResultExportViewModel : DialogViewModelBase
    {
        public TestSessionResultExportViewModel(IEnumerable<ITestSessionExporter> exporters, IDialogService dialogService)
        {
            Exporters = exporters ?? throw new ArgumentNullException(nameof(exporters));
            // The report's file is chosen with the save-file picker registered in the dispatcher.
            FileDialogService = (dialogService as IDialogServiceDispatcher)?.DialogServices[KnownDialogs.SaveFile] as IFileDialogService;
        }

        /// <summary>
        /// Null when the injected service is not a dispatcher or its save-file entry is not an
        /// IFileDialogService.
        /// </summary>
        public IFileDialogService? FileDialogService { get; }

        public TestSessionResultExportOptions? Options
        {
            get => _options;
            private set => SetProperty(ref _options, value);
        }

        public IEnumerable<ITestSessionExporter> Exporters { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Options is the instance the caller placed under the "Options" key, so choices made
            // here are what the caller reads after the dialog closes.
            Options = parameters.GetValue<TestSessionResultExportOptions>("Options");
            if (Options is not null)
            {
                // The PDF exporter is preferred, then the first registered one; with no exporters,
                // Exporter stays null.
                var defaultExporter = Exporters.FirstOrDefault(exporter => exporter is TestSessionPdfExporter);
                Options.Exporter = defaultExporter ?? Exporters.FirstOrDefault();
            }
        }

        private TestSessionResultExportOptions? _options;
    }
}
