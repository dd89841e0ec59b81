/*
 * Describes a share to create: name, local path, description, and two separate credential sets,
 * one for NTFS permissions and one for share-level permissions.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ICreateOrReplaceSqlServerBackupShare
  {
    string ShareName { get; }
    string ShareLocalPath { get; }
    string ShareDescription { get; }
    IEnumerable<ShareCredentialDescriptor> ShareNtfsCredentialDescriptors { get; }
    IEnumerable<ShareCredentialDescriptor> ShareNetCredentialDescriptors { get; }
  }
}
