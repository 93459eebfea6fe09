using System;
using System.Threading.Tasks;
using System.Security.Principal;

namespace Elvotix.Environment.TestTool.Database
{
    /// <summary>
    ///     Provides facilities to perform some identity management functions.
    /// </summary>
    public interface IIdentityService
    {
        /// <summary>
        ///     Gets the Windows identity representing the current Windows user.
        /// </summary>
        /// <value>
        ///     The current.
        /// </value>
        WindowsIdentity Current { get; }

        /// <summary>
        ///     Logons the user from the specified domain.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>The Windows identity representing the logged on user.</returns>
        WindowsIdentity LogonUser(string domain, string userName, string password);

        /// <summary>
        ///     Runs the specified action while impersonating.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        Task RunImpersonatedAsync(WindowsIdentity identity, Func<Task> action);
    }
}
