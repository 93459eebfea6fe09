/*
 * Exposes the computer name and DNS domain from environment variables, plus a combined full name,
 * all fixed at construction. The domain role comes lazily from a wmic COMPUTERSYSTEM query on
 * first read. The instance also wraps reading and setting process environment variables, and
 * WmiHelpers uses those wrappers to change PATH around each wmic run. GetDomainRole passes this
 * instance in as the environment.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Elvotix.Environment.TestTool.Platform.Runtime;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    /// <summary>
    /// Provides information about the system environment.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class SystemEnvironment : ISystemEnvironment
    {
        private const string ComputerSystemComponent = "COMPUTERSYSTEM";
        private const string DomainRoleKey = "DomainRole";
        private const string ComputerNameKey = "COMPUTERNAME";
        private const string DomainNameKey = "USERDNSDOMAIN";
        private readonly IApplicationInfo _appInfo;
        private readonly IProcessLauncher _processLauncher;
        private readonly Lazy<DomainRole> _domainRole;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemEnvironment" /> class.
        /// </summary>
        /// <param name="appInfo">Information about the application.</param>
        /// <param name="processLauncher">The process launcher.</param>
        public SystemEnvironment(IApplicationInfo appInfo, IProcessLauncher processLauncher)
        {
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _processLauncher = processLauncher ?? throw new ArgumentNullException(nameof(processLauncher));
            ComputerName = GetVariable(ComputerNameKey) ?? string.Empty;
            // A missing variable gives an empty domain. The domain is lowercased so the full name
            // has a consistent case.
            Domain = (GetVariable(DomainNameKey) ?? string.Empty).ToLowerInvariant();
            FullComputerName = GetFullComputerName(ComputerName, Domain);
            _domainRole = new Lazy<DomainRole>(GetDomainRole);
        }

        /// <inheritdoc />
        public string ComputerName { get; }

        /// <inheritdoc />
        public string FullComputerName { get; }

        /// <inheritdoc />
        public string Domain { get; }

        /// <inheritdoc />
        public DomainRole DomainRole => _domainRole.Value;

        /// <inheritdoc />
        public string GetVariable(string variable)
        {
            return System.Environment.GetEnvironmentVariable(variable);
        }

        /// <inheritdoc />
        public void SetVariable(string variable, string value)
        {
            System.Environment.SetEnvironmentVariable(variable, value);
        }

        /// <summary>
        /// Joins the name and domain with a dot. For example, "WS1" and "dom" give "WS1.dom", while
        /// a blank domain gives just "WS1".
        /// </summary>
        private static string GetFullComputerName(string computerName, string domain)
        {
            var sb = new StringBuilder().Append(computerName);
            if (!string.IsNullOrWhiteSpace(domain))
            {
                sb.Append("." + domain);
            }
            return sb.ToString();
        }

        private DomainRole GetDomainRole()
        {
            var result = DomainRole.StandaloneWorkstation;
            // Passing this instance lets WmiHelpers change and then restore PATH through
            // SetVariable while the query runs.
            if (WmiHelpers.GetWmiValues(_processLauncher, this, _appInfo.BasePath, ComputerSystemComponent, DomainRoleKey).TryGetValue(DomainRoleKey, out var value))
            {
                // The numeric text is cast straight to DomainRole. When the key is missing, the
                // result stays StandaloneWorkstation.
                result = (DomainRole)Convert.ToInt32(value);
            }
            return result;
        }
    }
}
