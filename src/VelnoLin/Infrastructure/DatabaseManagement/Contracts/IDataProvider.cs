/*
 * Declares the storage contract for configuration items, read either by group or by group and item
 * id, and for provisioning job items with separate server and client lookups. Each operation names
 * its target database through a descriptor and reports problems through an out error message.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts {
    public interface IDataProvider {
        List<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, out String errorMessage);

        /// <summary>
        /// Reports absence through its own itemNotFound flag, kept apart from errorMessage.
        /// </summary>
        ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, String itemId, out Boolean itemNotFound, out String errorMessage);

        void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out String errorMessage);

        void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out String errorMessage);

        void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out String errorMessage);

        /// <summary>
        /// Deletes by item id alone, whereas the configuration delete takes the whole item.
        /// </summary>
        void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out String errorMessage);

        /// <summary>
        /// Finds a single job by package, version and job type.
        /// </summary>
        ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Int32 jobType, out String errorMessage);

        List<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out String errorMessage);

        /// <summary>
        /// Adds a target name to the package, version and job type used by the server lookup.
        /// </summary>
        ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Int32 jobType, String targetName, out String errorMessage);

        List<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out String errorMessage);
    }
}
