/*
 * Paths for legacy configuration files, most given as a target plus its template, along with data
 * and install folders and an update-mode flag.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ILegacyConfigurationFile
  {
    string XgRawPath { get; }
    string PdataPath { get; }

    string InstallLocation { get; }

    string FilePathXabIni { get; }
    string FilePathXabIniTemplate { get; }

    string FilePathSiFileDBIni { get; }
    string FilePathSiFileDBIniTemplate { get; }

    string FilePathSidexisIni { get; }
    string FilePathSidexisIniTemplate { get; }

    string FilePathNgMgmXml { get; }

    bool IsProvisioningModeUpdate { get; }
  }
}
