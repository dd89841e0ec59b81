/*
 * Credentials and three flags for logon rights and password expiry.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IWindowsUserCreationInfo
  {
    string Username { get; }
    string Password { get; }
    bool LogonAsService { get; }
    bool LogonAsBatchJob { get; }
    bool PasswordNeverExpires { get; }
  }
}
