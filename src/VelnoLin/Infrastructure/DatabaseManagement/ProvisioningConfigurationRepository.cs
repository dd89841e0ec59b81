using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Configuration;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Implementation of the provisioning configuration repository.
    /// </summary>
    public class ProvisioningConfigurationRepository
    {
        private readonly DatabaseDescriptor _databaseDescriptor;
        private readonly IConfigurationDataProvider _dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisioningConfigurationRepository"/> type.
        /// </summary>
        /// <param name="databaseDescriptor">The physical database descriptor.</param>
        public ProvisioningConfigurationRepository(DatabaseDescriptor databaseDescriptor)
        {
            // Validates the descriptor before storing it, so every later call works against an
            // asserted descriptor.
            databaseDescriptor.Assert();

            _databaseDescriptor = databaseDescriptor;

            // The data provider is chosen once from the database system, so the repository stays
            // bound to that provider for its lifetime.
            _dataProvider = ConfigurationDataProviderFactory.Create(databaseDescriptor.DatabaseSystem);
        }

        /// <summary>
        /// Returns the database provisioning configuration items.
        /// </summary>
        public IEnumerable<ConfigurationItem> LoadProvisioningConfigurationItems()
        {
            string errorDetail;

            var databaseConfigurationItems = _dataProvider.RetrieveConfigurationGroup(_databaseDescriptor, ConfigurationGroupKey.Provisioning, out errorDetail);

            // The provider reports failure through errorDetail rather than by throwing; any
            // non-empty detail becomes a ProvisioningException.
            if (!string.IsNullOrEmpty(errorDetail))
            {
                throw new ProvisioningException("Error loading provisioning configuration items. Detail: '" + errorDetail + "'.");
            }

            return databaseConfigurationItems;
        }
        
        /// <summary>
        /// Checks if the migration already started and still pending.
        /// </summary>
        /// <remarks>
        /// If the stored migration status is 2, then the migration already started and still in pending status.
        /// </remarks>
        public bool MigrationAlreadyStartedAndPending()
        {
            // Any failure, including a load error or an unparsable status, is swallowed and
            // reported as "not pending", so this never throws.
            try
            {
                var environmentItem = LoadProvisioningConfigurationItems().ToEnvironmentItem();

                if (environmentItem != null)
                {
                    // We use here the Started migration status
                    // which means the migration process already started.
                    return (int)MigrationStatus.Started == environmentItem.MigrationStatus;
                }
            }
            catch (Exception)
            {
                // Ignored
            }

            return false;
        }

        /// <summary>
        /// Saves the migration status.
        /// </summary>
        /// <param name="migrationStatus">The migration status to save.</param>
        public void SaveMigrationStatus(MigrationStatus migrationStatus)
        {
            var item = new ConfigurationItem
            {
                GroupKey = ConfigurationGroupKey.Provisioning,
                Key = "migrationstatus",
                Value = MigrationStatusToString(migrationStatus)
            };

            string errorDetail;

            _dataProvider.SaveConfigurationItem(_databaseDescriptor, item, out errorDetail);

            if (!string.IsNullOrEmpty(errorDetail))
            {
                throw new ProvisioningException("Saving migration status failed. Detail: '" + errorDetail + "'");
            }
        }

        /// <summary>
        /// Saves the current database version.
        /// </summary>
        public void SaveCurrentDatabaseVersion(Version currentDatabaseVersion)
        {
            var itemToUpdate = new ConfigurationItem
            {
                GroupKey = ConfigurationGroupKey.Provisioning,
                Key = "currentversion",
                Value = currentDatabaseVersion.ToString(2)
            };

            string errorDetail;

            _dataProvider.SaveConfigurationItem(_databaseDescriptor, itemToUpdate, out errorDetail);

            if (!string.IsNullOrEmpty(errorDetail))
            {
                throw new ProvisioningException("Saving current database version failed. Detail: '" + errorDetail + "'" );
            }
        }

        /// <summary>
        /// Saves the status of the provisioning job.
        /// </summary>
        /// <param name="provisioningStatus">The status value of the provisioning process.</param>
        public void SaveProvisioningStatus(ProvisioningStatus provisioningStatus)
        {
            string errorDetail;

            var itemToUpdate = new ConfigurationItem
            {
                GroupKey = ConfigurationGroupKey.Provisioning,
                Key = "provisioningstatus",
                Value = ((int)provisioningStatus).ToString(CultureInfo.InvariantCulture)
            };

            _dataProvider.SaveConfigurationItem(_databaseDescriptor, itemToUpdate, out errorDetail);

            if (!string.IsNullOrEmpty(errorDetail))
            {
                throw new ProvisioningException("Saving provisioning status failed. Detail: '" + errorDetail + "'");
            }
        }

        /// <summary>
        /// Converts the <see cref="MigrationStatus"/> enum status to string value.
        /// </summary>
        /// <param name="status">The migration status value.</param>
        private string MigrationStatusToString(MigrationStatus status)
        {
            var statusValue = (int)status;
            // Invariant culture keeps the digits free of culture-specific formatting so the stored
            // value reads back the same everywhere.
            return statusValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
