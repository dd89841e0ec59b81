/*
 * A license key, the configuration root to save it under, and impersonation credentials.
 */
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISaveLicenseKey
  {
    UserCredentials ImpersonationUserCredentials { get; }

    string LicenseKey { get; }

    string ConfigurationRoot { get; }
  }
}
