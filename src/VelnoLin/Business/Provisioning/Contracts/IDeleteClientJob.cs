/*
 * Identifies a client provisioning job by data services URL and three GUIDs.
 */
using System;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDeleteClientJob
  {
    string DataServicesRootUrl { get; }
    Guid PackageId { get; }
    Guid VersionId { get; }
    Guid ProvisioningJobId { get; }
  }
}
