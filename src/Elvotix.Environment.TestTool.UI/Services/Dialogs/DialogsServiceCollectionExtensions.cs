/*
 * Registers one IDialogService singleton backed by a DialogServiceDispatcher.
 */
using Prism.Services.Dialogs;
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Elvotix.Environment.TestTool.UI.Services.Dialogs
{
    public static class DialogsServiceCollectionExtensions
    {
        public static IServiceCollection AddDialogs(this IServiceCollection services, Action<IServiceProvider, IDialogServiceDispatcher> configure = null)
        {
            return services.AddSingleton<IDialogService>(provider =>
            {
                DialogServiceDispatcher dispatcher = new DialogServiceDispatcher();

                // Runs once, when IDialogService is first resolved, so nested services are built
                // from the live provider. When configure is null, the dispatcher starts empty.
                configure?.Invoke(provider, dispatcher);
                
                return dispatcher;
            });
        }
    }
}
