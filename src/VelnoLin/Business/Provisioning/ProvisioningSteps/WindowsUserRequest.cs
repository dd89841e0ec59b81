/*
 * Holds the user name and password for a Windows account. The two logon rights flags are always
 * set to true by the constructor, and the password is masked when logged.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class WindowsUserRequest : IActionRequest
    {
        public WindowsUserRequest(string username, string password)
        {
            Username = username;
            Password = password;
            // Both rights flags are fixed to true here, and their private setters give no way to
            // change them afterwards.
            LogonAsService = true;
            LogonAsBatchJob = true;
        }

        public string Username { get; private set; }

        public string Password { get; private set; }

        public bool LogonAsService { get; private set; }

        public bool LogonAsBatchJob { get; private set; }

        public string ToLogMessageInternal()
        {
            // The password is always logged as a fixed mask, whatever its length.
            return string.Format("User name: '{0}'. Password: '*****'.", Username);
        }
    }
}
