using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Infrastructure.Advanced.Impersonation
{
    /// <summary>
    /// Runs code under another account: logs the credentials on with LogonUser and runs the code
    /// with that token. A failed logon throws a <see cref="Win32Exception"/>.
    /// </summary>
    public static class ImpersonationManager
    {
        public static void RunImpersonated(UserCredentials userCredentials, Action action,
            LogonType logonType = LogonType.NewCredentials, LogonProvider logonProvider = LogonProvider.WinNT50)
        {
            using (var token = LogOn(userCredentials, logonType, logonProvider))
            {
                WindowsIdentity.RunImpersonated(token, action);
            }
        }

        public static T RunImpersonated<T>(UserCredentials userCredentials, Func<T> func,
            LogonType logonType = LogonType.NewCredentials, LogonProvider logonProvider = LogonProvider.WinNT50)
        {
            using (var token = LogOn(userCredentials, logonType, logonProvider))
            {
                return WindowsIdentity.RunImpersonated(token, func);
            }
        }

        /// <summary>
        /// Runs the function on a background task under the account.
        /// </summary>
        public static Task<T> RunImpersonatedAsync<T>(UserCredentials userCredentials, Func<T> func,
            LogonType logonType, LogonProvider logonProvider, CancellationToken cancellationToken)
        {
            return Task.Run(() => RunImpersonated(userCredentials, func, logonType, logonProvider), cancellationToken);
        }

        private static SafeAccessTokenHandle LogOn(UserCredentials userCredentials, LogonType logonType, LogonProvider logonProvider)
        {
            if (userCredentials == null) throw new ArgumentNullException(nameof(userCredentials));
            UserCredentialsExtensions.TrySplitDomainFromUsername(userCredentials.UserName, out var domain, out var userName);
            if (!LogonUser(userName, domain ?? ".", userCredentials.Password, (int)logonType, (int)logonProvider, out var token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Logon of '{userCredentials.UserName}' failed.");
            }
            return token;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out SafeAccessTokenHandle token);
    }
}
