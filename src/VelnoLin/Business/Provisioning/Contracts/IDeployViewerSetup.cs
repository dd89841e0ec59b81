/*
 * Source and destination folders for a viewer setup and its tools, plus a list of obsolete files.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDeployViewerSetup
  {
    string DestinationDirectory { get; }
    string SourceDirectory { get; }
    string SourceTools { get; }
    string DestTools { get; }
    List<string> ObsoleteFiles { get; }
  }
}
