/*
 * Plain serializable carrier for a version descriptor: package and version names with their Guid
 * ids, tenant and database version.
 */
using System;

namespace VelnoLin.Business.Provisioning.Contracts
{
    [Serializable]
    public class VersionDescriptorDto
    {
        public string DatabaseVersion { get; set; }
        public string Package { get; set; }
        public Guid PackageId { get; set; }
        public string Tenant { get; set; }
        public string Version { get; set; }
        public Guid VersionId { get; set; }
    }
}
