/*
 * Reads, saves and deletes provisioning job items for server and client targets. Each call picks a
 * version-specific data provider from ProvisioningJobDataProviderFactory. The schema version that
 * picks the provider comes from a compatibility or package version id through the mapping helpers.
 * For server items loaded without an id, it comes from the "currentversion" configuration item
 * instead. Every public method reports failure through its errorMessage out parameter: a non-empty
 * message means failure, and item results are then null. Provider messages are wrapped with the
 * package and version ids, and caught exceptions become log messages.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Configuration;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Holds only static members, so it is used through the type name and never needs an instance.
    /// </summary>
    public abstract class ProvisioningJobRepository
    {
        /// <summary>
        /// Maps the compatibility version id to a schema version and loads server items with that
        /// provider. The mapping runs before the internal try block, so an exception it throws is
        /// not turned into errorMessage.
        /// </summary>
        public static IEnumerable<ProvisioningJobItem> TryLoadServerItems(DatabaseDescriptor databaseDescriptor, Guid compatibilityVersionId, out string errorMessage)
        {
            return InternalTryLoadServerItems(databaseDescriptor, DatabaseVersionMapping.MapToDatabaseSchemaVersion(compatibilityVersionId), out errorMessage);
        }

        /// <summary>
        /// Loads server items for the schema version currently recorded in the database
        /// configuration, which takes two reads: the configuration item, then the job items.
        /// </summary>
        public static IEnumerable<ProvisioningJobItem> TryLoadServerItems(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();

                var currentDbSchemaVersion = InternalTryGetCurrentDbSchemaVersion(databaseDescriptor, out errorMessage);

                // Stops before loading items when the version read failed; the null test also
                // covers a version that came back without a message.
                if (!string.IsNullOrEmpty(errorMessage) || currentDbSchemaVersion == null)
                {
                    return null;
                }

                return InternalTryLoadServerItems(databaseDescriptor, currentDbSchemaVersion, out errorMessage);
            }
            catch (Exception ex)
            {
                // Exceptions from Assert or the version lookup end here, so the caller gets null
                // and a message instead of an exception.
                errorMessage = ex.ToLogMessage("Error on loading server items information.");
                return null;
            }
        }

        /// <summary>
        /// Returns one server item found by package id, version id and job type; the version id
        /// also picks the provider's schema version.
        /// </summary>
        public static ProvisioningJobItem LoadServerItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, out string errorMessage)
        {
            // Left unassigned here because both the try path and the catch path set it before the
            // final return.
            ProvisioningJobItem result;

            try
            {
                databaseDescriptor.Assert();

                result = ProvisioningJobDataProviderFactory.Create(databaseDescriptor, versionId.MapToDatabaseSchemaVersion())
                    .RetrieveServerProvisioningJobItem(databaseDescriptor, packageId, versionId, jobType, out errorMessage);

                // The provider signals failure only through its message, so a non-empty one
                // discards any item it returned and prefixes the ids.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("Loading server provisioning job item failed. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, errorMessage);
                    return null;
                }
            }
            catch (Exception ex)
            {
                result = null;
                errorMessage = ex.ToLogMessage("Error on loading server provisioning job item. Package id: '{0}'. Version id: '{1}'.", packageId, versionId);
            }

            return result;
        }

        /// <summary>
        /// Works like LoadServerItem, but is narrowed further by target name and reads through the
        /// client retrieval call.
        /// </summary>
        public static ProvisioningJobItem LoadClientItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, string targetName, out string errorMessage)
        {
            ProvisioningJobItem result = null;

            try
            {
                databaseDescriptor.Assert();

                var item = ProvisioningJobDataProviderFactory.Create(databaseDescriptor, versionId.MapToDatabaseSchemaVersion())
                    .RetrieveClientProvisioningJobItem(databaseDescriptor, packageId, versionId, jobType, targetName, out errorMessage);
          
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("Loading client provisioning job item failed. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, errorMessage);
                    return null;
                }

                // The item is copied into result only after the message check, so result stays
                // null when an exception is caught below.
                result = item;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on loading client provisioning job item. Package id: '{0}'. Version id: '{1}'.", packageId, versionId);
            }

            return result;
        }

        /// <summary>
        /// Loads all client items with the provider chosen for the compatibility version id; unlike
        /// the parameterless server overload it never reads the current version from configuration.
        /// </summary>
        public static IEnumerable<ProvisioningJobItem> LoadClientItems(DatabaseDescriptor databaseDescriptor, Guid compatibilityVersionId, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();

                var client = ProvisioningJobDataProviderFactory.Create(databaseDescriptor,
                        DatabaseVersionMapping.MapToDatabaseSchemaVersion(compatibilityVersionId))
                    .RetrieveClientProvisioningJobItems(databaseDescriptor, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("Loading client provisioning job items failed. Version id: '{0}'. {1}", compatibilityVersionId, errorMessage);
                    return null;
                }

                return client;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on loading client provisioning job items. Version id: '{0}'.", compatibilityVersionId);
            }

            // Reached only after an exception, with errorMessage already set by the catch.
            return null;
        }

        /// <summary>
        /// The package id is used only in messages. The item is checked with Assert before the
        /// provider is created, so one that fails the check never reaches the provider.
        /// </summary>
        public static void Save(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, ProvisioningJobItem jobItem, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();

                jobItem.Assert();

                ProvisioningJobDataProviderFactory.Create(databaseDescriptor, versionId.MapToDatabaseSchemaVersion()).SaveProvisioningJobItem(databaseDescriptor, jobItem, out errorMessage);

                // On success errorMessage keeps whatever empty value the provider left in it.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    return;
                }

                // The failure message includes the item's own log text, so a caller can see which
                // item was rejected.
                errorMessage = string.Format("The provisioning job item cannot be saved. Package id: '{0}'. Version id: '{1}'. {2} {3}",
                    packageId, versionId, jobItem.ToLogMessage(), errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on saving provisioning job item. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, jobItem.ToLogMessage());
            }
        }

        /// <summary>
        /// Removes one item by its id with the provider chosen from versionId; the package id is
        /// used only in messages.
        /// </summary>
        public static void Delete(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Guid jobItemId, out string errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();

                Assertion.NotNull(jobItemId, () => jobItemId);

                ProvisioningJobDataProviderFactory.Create(databaseDescriptor, versionId.MapToDatabaseSchemaVersion()).DeleteProvisioningJobItem(databaseDescriptor, jobItemId, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage))
                {
                    return;
                }

                // The item id fills the third placeholder and the provider's message the fourth.
                errorMessage = string.Format("The provisioning job item cannot be deleted. Package id: '{0}'. Version id: '{1}'. {2} {3}", packageId, versionId, jobItemId, errorMessage);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on deleting provisioning job item. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, jobItemId);
            }
        }

        #region Helper methods

        /// <summary>
        /// Reads the current schema version from configuration and parses it. Returns null with a
        /// message when the lookup fails, the item is missing or its value is not a valid version.
        /// </summary>
        private static Version InternalTryGetCurrentDbSchemaVersion(DatabaseDescriptor databaseDescriptor, out string errorMessage)
        {
            Version currentVersion = null;
            bool itemNotFound;

            try
            {
                databaseDescriptor.Assert();

                // The current schema version is stored as the "currentversion" item in the
                // Provisioning configuration group, where ProvisioningConfigurationRepository saves it.
                var item = ConfigurationDataProviderFactory.Create(databaseDescriptor.DatabaseSystem)
                    .RetrieveConfigurationItem(databaseDescriptor, ConfigurationGroupKey.Provisioning, "currentversion", out itemNotFound, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Configuration information cannot be loaded. Details: '" + errorMessage + "'";
                    return null;
                }

                // A missing item is reported by the itemNotFound flag and not by the message, so
                // it needs its own check.
                if (itemNotFound)
                {
                    errorMessage = "Configuration information cannot be loaded. The CurrentDatabaseVersion item was not found.";
                    return null;
                }

                // Version.TryParse needs two to four dotted numbers: "1.2.3" gives major 1, minor
                // 2, build 3, while "1" or "abc" fails and produces the parse message.
                if (!Version.TryParse(item.Value, out currentVersion))
                {
                    errorMessage = "Unable to parse CurrentDatabaseVersion from item value '" + item.Value + "'.";
                    return null;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on loading Configuration information.");
                return null;
            }

            return currentVersion;
        }

        /// <summary>
        /// Shared by both public TryLoadServerItems overloads once each has a schema version.
        /// </summary>
        private static IEnumerable<ProvisioningJobItem> InternalTryLoadServerItems(DatabaseDescriptor databaseDescriptor, Version dbSchemaVersion, out string errorMessage)
        {
            try
            {
                // Repeats the descriptor check because the compatibility overload calls this
                // without asserting first.
                databaseDescriptor.Assert();

                var server = ProvisioningJobDataProviderFactory.Create(databaseDescriptor, dbSchemaVersion)
                    .RetrieveServerProvisioningJobItems(databaseDescriptor, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // The schema version is included because it decides which provider ran.
                    errorMessage = string.Format("Loading server provisioning job items failed. DB schema version: '{0}'. {1}", dbSchemaVersion, errorMessage);
                    return null;
                }

                return server;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on loading server provisioning job items. DB schema version: '{0}'.", dbSchemaVersion);
            }

            return null;
        }

        #endregion
    }
}
