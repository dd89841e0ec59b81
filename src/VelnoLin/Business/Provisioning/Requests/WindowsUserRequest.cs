/*
 * Immutable request for creating a Windows user. It holds the user name, the password and whether
 * the password never expires. Through IWindowsUserCreationInfo it also reports that the account
 * should be able to log on as a service and as a batch job. The log text comes from that
 * interface's formatter.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class WindowsUserRequest : IActionRequest, IWindowsUserCreationInfo
    {
        private readonly string username;
        private readonly string password;
        private readonly bool logonAsService;
        private readonly bool logonAsBatchJob;
        private readonly bool passwordNeverExpires;

        public WindowsUserRequest(string username, string password, bool passwordNeverExpires)
        {
            this.username = username;
            this.password = password;
            // Both logon rights are set to true for every instance, and the constructor takes no
            // parameter for them, so LogonAsService and LogonAsBatchJob always return true.
            logonAsService = true;
            logonAsBatchJob = true;
            this.passwordNeverExpires = passwordNeverExpires;
        }

        public string Username
        {
            get { return username; }
        }

        public string Password
        {
            get { return password; }
        }

        public bool LogonAsService
        {
            get { return logonAsService; }
        }

        public bool LogonAsBatchJob
        {
            get { return logonAsBatchJob; }
        }

        public bool PasswordNeverExpires
        {
            get { return passwordNeverExpires; }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IWindowsUserCreationInfo)this);
        }
    }
}
