/*
 * Read-only inputs for running a batch file: its path, arguments and working directory.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// Interface IComBatchExecutionOperation
  /// </summary>
  public interface IComBatchExecutionOperation
  {
    string Arguments { get; }
    string BatchFile { get; }
    string WorkingDirectory { get; }
  }
}
