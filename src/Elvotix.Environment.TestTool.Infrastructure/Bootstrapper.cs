/*
 * Builds the generic host that the test tool runs on. Host configuration comes from a required
 * hostsettings.json. Three extension steps then add, in order, the exception policy, the
 * application services and logging. Each step only queues delegates on the IHostBuilder, so
 * nothing is read or resolved until the host is built. Logging reads its NLog settings from JSON
 * files next to the executable, and test settings are bound so that changes can be written back to
 * appsettings.json.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Application;
using Elvotix.Environment.TestTool.Application.Settings;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Elvotix.Environment.TestTool.Infrastructure.Common.ExceptionHandling;
using Elvotix.Environment.TestTool.Infrastructure.Settings;
using Elvotix.Environment.TestTool.Platform;
using Elvotix.Environment.TestTool.Reporting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace Elvotix.Environment.TestTool.Infrastructure
{
    [ExcludeFromCodeCoverage]
    public static class Bootstrapper
    {
        public static IHostBuilder CreateDefaultHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                       .ConfigureHostConfiguration(config =>
                       {
                           // With optional set to false, building the host throws if
                           // hostsettings.json is missing.
                           config.AddJsonFile("hostsettings.json", optional: false);
                       })
                       .ConfigureExceptionPolicy()
                       .ConfigureServices()
                       .ConfigureLogging();
        }

        /// <summary>
        /// Registers a singleton IExceptionPolicy. ExceptionPolicy takes the first registry entry
        /// whose type matches the thrown exception, and the Exception entry matches every
        /// exception. So the TestException entry is listed first, and what a TestException gets
        /// depends on the order in which the registry is enumerated.
        /// </summary>
        private static IHostBuilder ConfigureExceptionPolicy(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddExceptionPolicy(options =>
                {
                    // A TestException is logged and then reported as handled, because Log passes
                    // the exception on to the next handler and Handle ends the chain with Handled.
                    options.For<TestException>()
                           .Log()
                           .Handle();

                    // Any other exception is logged and then reported as not handled, so the
                    // caller is expected to rethrow it.
                    options.For<Exception>()
                           .Log()
                           .Rethrow();
                });
            });
        }

        private static IHostBuilder ConfigureLogging(this IHostBuilder hostBuilder)
        {
            hostBuilder.ConfigureAppConfiguration(
                           (context, config) =>
                           {
                               // The NLog files are looked up in the application's base directory,
                               // not in the content root that appsettings.json comes from.
                               var fileProvider = new PhysicalFileProvider(AppContext.BaseDirectory);

                               // The base NLog file is required; building the host fails without
                               // it.
                               config.AddJsonFile(fileProvider, "NLog.config.json", optional: false, reloadOnChange: true);
                               // The environment-specific file is optional and is added after the
                               // base file, so any keys it repeats override the base values. For
                               // example, with the environment Development it reads
                               // NLog.Development.config.json.
                               config.AddJsonFile(fileProvider,
                                                  $"NLog.{context.HostingEnvironment.EnvironmentName}.config.json", optional: true, reloadOnChange: true);
                           })
                       .ConfigureLogging(
                           (context, logging) =>
                           {
                               // Removes the default providers so that only the event log (on
                               // Windows, where it exists) and NLog receive messages.
                               logging.ClearProviders();
                               // Trace lets every message through to the providers, which leaves
                               // the real filtering to the NLog rules.
                               logging.SetMinimumLevel(LogLevel.Trace);
                               if (OperatingSystem.IsWindows())
                                   logging.AddEventLog();

                               // Builds the NLog configuration from the "NLog" section of the
                               // merged configuration and sets it as the global NLog configuration
                               // before the provider is added.
                               var loggingConfiguration = new NLogLoggingConfiguration(context.Configuration.GetSection("NLog"));
                               NLog.LogManager.Configuration = loggingConfiguration;

                               var options = new NLogProviderOptions();
                               logging.AddNLog(options);
                           });

            return hostBuilder;
        }

        private static IHostBuilder ConfigureServices(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.Configure<ApplicationSettings>(context.Configuration.GetSection(ApplicationSettings.Key));
                // TestSettings is bound with BindNonPublicProperties, so properties with
                // non-public setters are filled as well. IWritableOptions<TestSettings> writes the
                // settings back to appsettings.json.
                services.ConfigureWritable<TestSettings>(context.Configuration.GetSection(TestSettings.Key),
                                                         options => options.BindNonPublicProperties = true,
                                                         "appsettings.json");
                services.AddTransient<ITestSettingsUpdater, TestSettingsUpdater>();

                // Adds the application, exporter and infrastructure registrations.
                // AddInfrastructure brings in the activator, the time trackers and the parameter
                // change trackers.
                services.AddApplication();
                services.AddTestSessionExporters();
                services.AddInfrastructure();
            });
        }
    }
}
