/*
 * Registers an options type whose values can be written back to a JSON file. The type is bound
 * from a configuration section as ordinary options. A transient IWritableOptions<T> is built from
 * the configuration root, the host environment and the options monitor.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Elvotix.Environment.TestTool.Infrastructure.Settings
{
    public static class OptionsServiceCollectionExtensions
    {
        public static IServiceCollection ConfigureWritable<T>(this IServiceCollection services,
                                                              IConfigurationSection section,
                                                              string file) where T : class, new()
        {
            // This overload passes a binder configuration that changes nothing.
            return services.ConfigureWritable<T>(section, options => { }, file);
        }

        public static IServiceCollection ConfigureWritable<T>(this IServiceCollection services,
                                                              IConfigurationSection section,
                                                              Action<BinderOptions> configureBinder,
                                                              string file)
            where T : class, new()
        {
            // Configure binds T from the section, so IOptions<T> and IOptionsMonitor<T> return the
            // bound values.
            services.Configure<T>(section, configureBinder)
                    .AddTransient<IWritableOptions<T>>(provider =>
                    {
                        // The cast requires the registered IConfiguration to be an
                        // IConfigurationRoot; WritableOptions needs Reload on it.
                        var configuration = (IConfigurationRoot) provider.GetService<IConfiguration>();
                        var environment = provider.GetService<IHostEnvironment>();
                        var options = provider.GetService<IOptionsMonitor<T>>();

                        // section.Key is only the last segment of the section path; for the path
                        // "A:B" it is "B". WritableOptions writes the values under a top-level
                        // property of the file with that name.
                        return new WritableOptions<T>(environment, options, configuration, section.Key, file);
                    });

            return services;
        }
    }
}
