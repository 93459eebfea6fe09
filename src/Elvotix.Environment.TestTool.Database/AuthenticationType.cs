using System.ComponentModel;

namespace Elvotix.Environment.TestTool.Database
{
    /// <summary>
    ///     Describes the possible authentication types.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        ///     Windows Authentication (Current user)
        /// </summary>
        [Description("Windows Authentication (Current user)")]
        Windows = 0,
        /// <summary>
        /// Windows Authentication (Another user)
        /// </summary>
        [Description("Windows Authentication (Another user)")]
        WindowsImpersonation = 1,
        /// <summary>
        ///     SQL Server Authentication
        /// </summary>
        [Description("SQL Server Authentication")]
        SqlServer = 2
    }
}
