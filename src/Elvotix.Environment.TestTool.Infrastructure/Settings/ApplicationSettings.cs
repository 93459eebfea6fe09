/*
 * Gives the configuration section name that Bootstrapper binds ApplicationSettings from.
 */
namespace Elvotix.Environment.TestTool.Infrastructure.Settings
{
    public class ApplicationSettings
    {
        public const string Key = "ApplicationSettings";
    }
}
