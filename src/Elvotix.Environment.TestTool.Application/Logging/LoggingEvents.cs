/*
 * Defines the event ids passed to logger calls. Each area has its own thousands block: 1000s for
 * discovery, 2000s for test creation, 3000s for sessions and 4000s for test runs. Within a block
 * the values follow a starting, completed, failed pattern, with discovery repeating that triple
 * for assemblies, assembly loading and test parameters.
 */
namespace Elvotix.Environment.TestTool.Application.Logging
{
    /// <summary>
    /// Holds known application events.
    /// </summary>
    public static class LoggingEvents
    {
        // Discovery events
        public const int DiscoveryAssemblyStarting = 1000;
        public const int DiscoveryAssemblyCompleted = 1001;
        /// <summary>
        /// TestDiscoverer logs this id both when an assembly cannot be scanned and when only some
        /// of its types load.
        /// </summary>
        public const int DiscoveryAssemblyFailed = 1002;
        public const int DiscoveryAssemblyLoadStarting = 1003;
        public const int DiscoveryAssemblyLoadCompleted = 1004;
        public const int DiscoveryAssemblyLoadFailed = 1005;
        public const int DiscoveryTestParametersStarting = 1006;
        public const int DiscoveryTestParametersCompleted = 1007;
        public const int DiscoveryTestParametersFailed = 1008;

        // Test factory events
        public const int CreateTestStarting = 2000;
        public const int CreateTestCompleted = 2001;
        public const int CreateTestFailed = 2002;

        // Session events
        public const int RunTestSessionStarting = 3000;
        public const int RunTestSessionCompleted = 3001;
        public const int RunTestSessionFailed = 3002;

        // Test run events
        public const int RunTestStarting = 4000;
        public const int RunTestCompleted = 4001;
        public const int RunTestFailed = 4002;
    }
}
