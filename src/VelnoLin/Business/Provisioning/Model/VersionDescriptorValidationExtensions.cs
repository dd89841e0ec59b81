/*
 * Checks that a VersionDescriptor has its required fields set: both ids must differ from
 * Guid.Empty, and the four string fields must not be null or whitespace.
 */
using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Model
{
    public static class VersionDescriptorValidationExtensions
    {
        public static void Assert(this VersionDescriptor versionDescriptor)
        {
            Assertion.IsTrue(versionDescriptor.VersionId != Guid.Empty, "Version id must not be empty.");
            // The lambda passes the checked member as an expression rather than as a fixed message
            // string like the Guid checks use.
            Assertion.NotNullOrWhiteSpace(versionDescriptor.DatabaseVersion, () => versionDescriptor.DatabaseVersion);
            Assertion.NotNullOrWhiteSpace(versionDescriptor.Tenant, () => versionDescriptor.Tenant);
            Assertion.IsTrue(versionDescriptor.PackageId != Guid.Empty, "Package id must not be empty.");
            Assertion.NotNullOrWhiteSpace(versionDescriptor.Package, () => versionDescriptor.Package);
            Assertion.NotNullOrWhiteSpace(versionDescriptor.Version, () => versionDescriptor.Version);
        }
    }
}
