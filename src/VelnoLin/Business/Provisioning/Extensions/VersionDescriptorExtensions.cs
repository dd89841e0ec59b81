/*
 * Converts between the VersionDescriptor model and its serializable DTO in both directions by
 * copying the same six properties one to one. Each method checks that its source is not null
 * first, then builds a new target with an object initializer, so the source object itself is never
 * changed.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Tools.Assertions;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class VersionDescriptorExtensions
    {
        public static VersionDescriptor ToVersionDescriptor(this VersionDescriptorDto sourceDescriptorDto)
        {
            // Checked before the initializer so no property of a null source is read.
            Assert.AssertNotNull(sourceDescriptorDto, "sourceDescriptorDto");
            // Guid ids are copied by value, while string properties end up pointing at the same
            // immutable string instances.
            return new VersionDescriptor
            {
                Package = sourceDescriptorDto.Package,
                PackageId = sourceDescriptorDto.PackageId,
                Tenant = sourceDescriptorDto.Tenant,
                Version = sourceDescriptorDto.Version,
                VersionId = sourceDescriptorDto.VersionId,
                DatabaseVersion = sourceDescriptorDto.DatabaseVersion
            };
        }

        /// <summary>
        /// Mirrors ToVersionDescriptor field for field, so a property added to either type must be
        /// copied in both methods.
        /// </summary>
        public static VersionDescriptorDto ToVersionDescriptorDto(this VersionDescriptor sourceDescriptor)
        {
            Assert.AssertNotNull(sourceDescriptor, "sourceDescriptor");
            return new VersionDescriptorDto
            {
                DatabaseVersion = sourceDescriptor.DatabaseVersion,
                Package = sourceDescriptor.Package,
                PackageId = sourceDescriptor.PackageId,
                Tenant = sourceDescriptor.Tenant,
                Version = sourceDescriptor.Version,
                VersionId = sourceDescriptor.VersionId
            };
        }
    }
}
