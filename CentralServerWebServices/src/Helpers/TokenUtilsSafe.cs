using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Windows sign-in of an account, for running work in its security context.
    /// </summary>
    public static class TokenUtilsSafe
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out SafeAccessTokenHandle phToken);

        /// <summary>The access token of the account domain\userName; throws when the sign-in fails.</summary>
        public static SafeAccessTokenHandle GetSafeAccessTokenHandle(string userName, string password, string domain)
        {
            SafeAccessTokenHandle token;
            if (!LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return token;
        }
    }
}
