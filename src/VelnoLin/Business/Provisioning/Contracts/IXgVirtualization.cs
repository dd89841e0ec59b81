/*
 * Destination folders plus a proxy folder and source paths of its executable and ini file.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IXgVirtualization
  {
    IList<string> DestinationFolders { get; }
    string SidexisProxyFolder { get; }
    string SidexisProxyExeSource { get; }
    string SidexisProxyIniSource { get; }
  }
}
