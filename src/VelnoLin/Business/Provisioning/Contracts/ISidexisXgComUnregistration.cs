/*
 * Batch file, working directory and an install location.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISidexisXgComUnregistration
  {
    string BatchFile { get; }
    string WorkingDirectory { get; }
    string InstallLocationXg { get; }
  }
}
