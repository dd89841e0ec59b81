/*
 * Carries a provisioning job descriptor with the data services URL and package and version
 * identifiers.
 */
using System;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IPersistJobData
  {
    string DataServicesRootUrl { get; }
    Guid PackageId { get; }
    Guid VersionId { get; }
    ProvisioningJobDescriptor ProvisioningJobDescriptor {get;}
  }
}
