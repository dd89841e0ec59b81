/*
 * Path of an installer package and its command-line arguments.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRunMsi
  {
    string MsiPath { get; }
    string MsiArguments { get; }
  }
}
