/*
 * Points to a demo data folder and to an executable.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IImportDemoData
  {
    string DemoDataFolder { get; }
    string SidexisExe { get; }
  }
}
