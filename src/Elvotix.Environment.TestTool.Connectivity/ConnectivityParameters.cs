using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Platform.Hosting;
using System;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Configuration parameters for connectivity tests.
    /// </summary>
    public abstract class ConnectivityParameters : TestParameters
    {
        /// <summary>
        /// Highest TCP port number (65535); validators use it as the inclusive upper bound for port
        /// values.
        /// </summary>
        public const int MaxPortValue = 0xFFFF;

        private ConnectivityMode _mode;
        private string _domainName;
        private DateTime? _timeout;

        protected ConnectivityParameters(ISystemEnvironment environment)
        {
            // Machines whose domain role is Backup or Primary default to sending requests; every
            // other role defaults to listening.
            var clientDefault =
                environment.DomainRole == DomainRole.BackupDomainController ||
                environment.DomainRole == DomainRole.PrimaryDomainController;
            Mode = clientDefault ? ConnectivityMode.Client : ConnectivityMode.Server;
            DomainName = environment.Domain;
            // The timeout is carried as a DateTime whose time of day is the duration, so MinValue
            // plus 5 minutes means a 5-minute limit. Durations of a day or more cannot be
            // expressed this way.
            Timeout = DateTime.MinValue.AddMinutes(5);
        }

        /// <summary>
        /// Gets or sets a connectivity mode.
        /// </summary>
        public ConnectivityMode Mode
        {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        /// <summary>
        /// Gets or sets a domain name.
        /// </summary>
        public string DomainName
        {
            get => _domainName;
            set => SetProperty(ref _domainName, value);
        }

        /// <summary>
        /// Gets or sets a timeout.
        /// </summary>
        public DateTime? Timeout
        {
            get => _timeout;
            set => SetProperty(ref _timeout, value);
        }
    }
}
