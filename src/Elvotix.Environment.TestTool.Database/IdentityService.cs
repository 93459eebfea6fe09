using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.Database
{
    /// <summary>
    ///     Provides some identity management functions.
    /// </summary>
    /// <seealso cref="IIdentityService" />
    [ExcludeFromCodeCoverage]
    public sealed partial class IdentityService : IIdentityService
    {
        /// <summary>
        /// Selects the system's default logon provider for LogonUser.
        /// </summary>
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        // This parameter causes LogonUser to create a primary token.
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        /// <summary>
        /// Returns non-zero on success. SetLastError keeps the Win32 error available to
        /// Marshal.GetLastWin32Error after a failed call.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int LogonUser(string lpszUserName, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool RevertToSelf();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        ///     Initializes a new instance of the <see cref="IdentityService" /> class.
        /// </summary>
        public IdentityService()
        {
            // Captured once at construction and not refreshed afterwards.
            Current = WindowsIdentity.GetCurrent();
        }

        /// <summary>
        ///     Gets the Windows identity representing the current Windows user.
        /// </summary>
        /// <value>
        ///     The current.
        /// </value>
        public WindowsIdentity Current { get; }

        /// <summary>
        ///     Runs the specified action while impersonating.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public Task RunImpersonatedAsync(WindowsIdentity identity, Func<Task> action)
        {
            // Bridges the async lambda: RunImpersonated takes an Action, so the lambda runs as
            // async void and returns at its first await. The task completes only when the action
            // itself finishes or throws.
            var tcs = new TaskCompletionSource<bool>();

            // Impersonation covers the lambda until its first await. Code after that point runs
            // without it, unless the execution context carries the identity across the await.
            WindowsIdentity.RunImpersonated(identity.AccessToken, async () =>
            {
                try
                {
                    await action();
                    // TrySet is used so the result or exception is set exactly once, without
                    // throwing if the task has already been completed.
                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            return tcs.Task;
        }
    }
}
