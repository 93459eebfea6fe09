/*
 * Starts the WPF application on a .NET generic host, shows the shell window once the host is
 * running, and stops and disposes the host on exit. The service setup registers the views, view
 * models and snackbar queue, and builds the dialog service dispatcher. That dispatcher sends the
 * three Material dialogs to one shared MaterialDialogService and the file pickers to their own
 * services. Unhandled dispatcher exceptions go first to the registered IExceptionPolicy. If the
 * policy does not handle one, the user sees a snackbar message instead.
 */
using Elvotix.Environment.TestTool.Application.Common.ExceptionHandling;
using Elvotix.Environment.TestTool.Infrastructure;
using Elvotix.Environment.TestTool.UI.Common.Presentation;
using Elvotix.Environment.TestTool.UI.Presentation.ViewModels;
using Elvotix.Environment.TestTool.UI.Presentation.ViewModels.TestConfiguration;
using Elvotix.Environment.TestTool.UI.Presentation.Views;
using Elvotix.Environment.TestTool.UI.Presentation.Views.TestConfiguration;
using Elvotix.Environment.TestTool.UI.Services;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Elvotix.Environment.TestTool.UI
{
    [ExcludeFromCodeCoverage]
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Assigned in OnStartup and used by OnExit and the exception handler, which resolve their
        /// services from it.
        /// </summary>
        private IHost _host;

        /// <summary>
        /// This is async void, so an exception thrown after the await is raised again on the
        /// dispatcher's synchronization context. It then reaches the dispatcher exception handler
        /// hooked below.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Hooked before the host is built, so failures during host start-up are routed to the
            // handler too.
            DispatcherUnhandledException += OnDispatcherUnhandledException;

            _host = CreateHostBuilder(e.Args).Build();

            // ConfigureAwait(true) resumes on the UI thread, which is required because the shell
            // window must be created and shown on the dispatcher thread.
            await _host.StartAsync()
                       .ConfigureAwait(true);

            _host.Services
                 .GetRequiredService<IShellView>()
                 .Show();
        }
        
        /// <summary>
        /// The dispatcher handler stays hooked until the host has stopped, so errors raised while
        /// stopping are still handled. Stopping and disposing are waited for here, since the
        /// process ends as soon as OnExit returns.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                _host.StopAsync()
                     .GetAwaiter()
                     .GetResult();

                DispatcherUnhandledException -= OnDispatcherUnhandledException;

                base.OnExit(e);
            }
            finally
            {
                // Runs even when StopAsync or base.OnExit throws, so the host is always released.
                // DisposeAsync is used when the host supports it, and Dispose otherwise.
                if (_host is IAsyncDisposable disposable)
                {
                    disposable.DisposeAsync()
                              .AsTask()
                              .GetAwaiter()
                              .GetResult();
                }
                else
                {
                    _host.Dispose();
                }
            }
        }

        private static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Bootstrapper.CreateDefaultHostBuilder(args)
                               .ConfigureServices(services =>
                               {
                                   // The shell view and its view model are singletons shared for
                                   // the whole run, while session views and view models get a new
                                   // instance per resolution.
                                   services.AddSingleton<IShellView, ShellView>()
                                           .AddTransient<TestSessionView>()
                                           
                                           .AddSingleton<ShellViewModel>()
                                           .AddTransient<TestSessionViewModel>()
                                           
                                           .AddSingleton<ISnackbarMessageQueue, SnackbarMessageQueue>();

                                   // Maps each Material dialog view to its view model. The map is
                                   // used twice: to register both types as transient, and as the
                                   // extra constructor argument given to MaterialDialogService.
                                   Dictionary<Type, Type> materialDialogs = new Dictionary<Type, Type>
                                   {
                                       [typeof(TestParametersConfigurationView)] = typeof(TestParametersConfigurationViewModel),
                                       [typeof(TestSessionResultExportView)] = typeof(TestSessionResultExportViewModel),
                                       [typeof(ConfirmationDialogView)] = typeof(ConfirmationDialogViewModel)
                                   };

                                   foreach ((Type dialog, Type dialogViewModel) in materialDialogs)
                                   {
                                       services.AddTransient(dialog)
                                               .AddTransient(dialogViewModel);
                                   }

                                   services.AddTransient<IDialogWindow, MaterialDialog>();

                                   // Add DialogsServiceCollectionExtensions
                                   services.AddDialogs((provider, dispatcher) =>
                                   {
                                       // ActivatorUtilities fills the remaining constructor
                                       // parameters from the provider. A single instance is
                                       // registered under all three Material dialog names.
                                       MaterialDialogService materialDialogService = ActivatorUtilities.CreateInstance<MaterialDialogService>(provider, materialDialogs);

                                       dispatcher.Register(KnownDialogs.TestParametersConfiguration, materialDialogService);
                                       dispatcher.Register(KnownDialogs.TestSessionResultExport, materialDialogService);
                                       dispatcher.Register(KnownDialogs.Confirmation, materialDialogService);

                                       // The file pickers each get their own service instance,
                                       // keyed by the plain names in KnownDialogs.
                                       dispatcher.Register(KnownDialogs.SaveFile, ActivatorUtilities.CreateInstance<SaveFileDialogService>(provider));
                                       dispatcher.Register(KnownDialogs.OpenFile, ActivatorUtilities.CreateInstance<OpenFileDialogService>(provider));
                                   });

                                   // Services
                                   services.AddTransient<IBusyIndicatorService, CursorBusyIndicatorService>();
                               })
                               .UseConsoleLifetime(options =>
                               {
                                   // Stops the host writing its start-up and shutdown status
                                   // messages to the console.
                                   options.SuppressStatusMessages = true;
                               });
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Resolved on every exception rather than cached.
            IExceptionPolicy exceptionPolicy = _host.Services.GetRequiredService<IExceptionPolicy>();

            bool exceptionHandled = exceptionPolicy.HandleException(e.Exception);

            if (exceptionHandled)
            {
                e.Handled = true;
                return;
            }

            // Reached only when the policy declines the exception. The exception is still marked
            // handled, so the application keeps running and shows a message instead.
            ISnackbarMessageQueue snackbar = _host.Services.GetRequiredService<ISnackbarMessageQueue>();

            // The "OK" action does nothing but dismiss the message, and the final true is the
            // promote flag.
            snackbar.Enqueue("An unexpected error has occurred. Please relaunch the application and try again.", "OK", () => { }, true);
            e.Handled = true;
        }
    }
}
