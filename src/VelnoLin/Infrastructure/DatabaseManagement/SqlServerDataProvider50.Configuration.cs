using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    ///     The members of schema 5.0 that do not differ from the later schemas: the configuration table, and saving and
    ///     deleting a provisioning job through this provider's query helper, as <see cref="SqlServerDataProvider" /> does them.
    /// </summary>
    internal partial class SqlServerDataProvider50
    {
        private SqlServerDataProvider Later => new SqlServerDataProvider(_queryHelper);

        public List<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, out string errorMessage) =>
            Later.RetrieveConfigurationGroup(databaseDescriptor, groupKey, out errorMessage);

        public ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, string itemKey, out bool itemNotFound,
            out string errorMessage) =>
            Later.RetrieveConfigurationItem(databaseDescriptor, groupKey, itemKey, out itemNotFound, out errorMessage);

        public void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage) =>
            Later.SaveConfigurationItem(databaseDescriptor, item, out errorMessage);

        public void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage) =>
            Later.DeleteConfigurationItem(databaseDescriptor, item, out errorMessage);

        public void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out string errorMessage) =>
            Later.SaveProvisioningJobItem(databaseDescriptor, item, out errorMessage);

        public void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage) =>
            Later.DeleteProvisioningJobItem(databaseDescriptor, itemId, out errorMessage);
    }
}
