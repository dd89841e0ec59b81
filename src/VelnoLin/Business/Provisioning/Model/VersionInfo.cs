using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Contains information about the target version or about currently
    /// installed versions.
    /// </summary>
    public class VersionInfo : IConfigurable<VersionInfoSettings>
    {
        private VersionDescriptor _targetVersionDescriptor;

        private List<VersionDescriptor> _supportedVersionDescriptors;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionInfo"/> class.
        /// </summary>
        public VersionInfo()
        {
            // Starts as an empty list so Configure can add to it directly and Assert passes the
            // null check without settings.
            SupportedVersionDescriptors = new List<VersionDescriptor>();
        }

        /// <summary>
        /// Holds information about the target version.
        /// </summary>
        /// <value>
        /// The target version descriptor.
        /// </value>
        public VersionDescriptor TargetVersionDescriptor
        {
            get { return _targetVersionDescriptor; }
            set { _targetVersionDescriptor = value; }
        }

        /// <summary>
        /// A list that supported versions with the containing properties
        /// like version and tenant.
        /// </summary>
        /// <value>
        /// The supported version descriptors.
        /// </value>
        public List<VersionDescriptor> SupportedVersionDescriptors
        {
            get { return _supportedVersionDescriptors; }
            set { _supportedVersionDescriptors = value; }
        }

        /// <summary>
        /// Makes an assertion on the given object.
        /// </summary>
        public void Assert()
        {
            // Both checks run before the nested calls, so a missing member fails on its own
            // assertion instead of a null dereference.
            Assertion.NotNull(() => TargetVersionDescriptor);
            Assertion.NotNull(() => SupportedVersionDescriptors);

            TargetVersionDescriptor.Assert();

            // Every supported descriptor is checked; one null entry in the list would throw here
            // rather than be skipped.
            SupportedVersionDescriptors.ForEach(descriptor => descriptor.Assert());
        }


        /// <summary>
        /// Reads TargetVersionDescriptorSettings without its own null check, so settings lacking it
        /// fail with a null reference.
        /// </summary>
        public void Configure(VersionInfoSettings settings)
        {
            Assertion.NotNull(() => settings);

            // Copies each value into a new descriptor, so later edits to the descriptor do not
            // write back into the settings object.
            var targetVersionDescriptor = new VersionDescriptor()
            {
                PackageId = settings.TargetVersionDescriptorSettings.PackageId,
                Package = settings.TargetVersionDescriptorSettings.Package,
                VersionId = settings.TargetVersionDescriptorSettings.VersionId,
                Version = settings.TargetVersionDescriptorSettings.Version,
                Tenant = settings.TargetVersionDescriptorSettings.Tenant,
                DatabaseVersion = settings.TargetVersionDescriptorSettings.DatabaseVersion
            };

            // Replaces any earlier target, while the supported list below is only appended to.
            TargetVersionDescriptor = targetVersionDescriptor;

            // Calling Configure twice adds every supported entry again, leaving duplicates; a null
            // settings list throws here.
            foreach (var supportedVersionDescriptorSettings in settings.SupportedVersionDescriptorSettings)
            {
                SupportedVersionDescriptors.Add(new VersionDescriptor()
                {
                    PackageId = supportedVersionDescriptorSettings.PackageId,
                    Package = supportedVersionDescriptorSettings.Package,
                    VersionId = supportedVersionDescriptorSettings.VersionId,
                    Version = supportedVersionDescriptorSettings.Version,
                    Tenant = supportedVersionDescriptorSettings.Tenant,
                    DatabaseVersion = supportedVersionDescriptorSettings.DatabaseVersion
                });
            }
        }
    }
}
