/*
 * Identifies a server job by package, version and job GUIDs, reached through a database
 * descriptor.
 */
using System;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDeleteServerJob
  {
    DatabaseDescriptor DatabaseDescriptor { get; }
    Guid PackageId { get; }
    Guid VersionId { get; }
    Guid ProvisioningJobId { get; }
  }
}
