using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Elvotix.Environment.TestTool.Database
{
    public sealed partial class IdentityService
    {
        // SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, for DuplicateToken.
        private const int SecurityImpersonation = 2;

        /// <summary>
        ///     Logons the user from the specified domain.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>The Windows identity representing the logged on user.</returns>
        /// <exception cref="Win32Exception">The logon or the token duplication failed.</exception>
        public WindowsIdentity LogonUser(string domain, string userName, string password)
        {
            IntPtr token = IntPtr.Zero;
            IntPtr impersonationToken = IntPtr.Zero;

            try
            {
                if (LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                if (DuplicateToken(token, SecurityImpersonation, ref impersonationToken) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // WindowsIdentity keeps its own copy of the token, so both handles are closed below.
                return new WindowsIdentity(impersonationToken);
            }
            finally
            {
                if (impersonationToken != IntPtr.Zero)
                {
                    CloseHandle(impersonationToken);
                }

                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }
            }
        }
    }
}
