/*
 * Loads, saves and deletes provisioning job items. Each method validates the database descriptor,
 * gets a provider from DataProviderFactory based on the descriptor and a version id, and delegates
 * the work to it. Failures come back through the out errorMessage rather than as exceptions. A
 * message set by the provider is prefixed with the relevant ids, and any exception raised inside a
 * try block is caught and turned into a log message instead. Load methods return null whenever
 * errorMessage ends up non-empty, so callers should test errorMessage. Save and Delete return
 * nothing, which leaves errorMessage as their only outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class ProvisioningJobRepository
    {
        /// <summary>
        /// The version id only selects the provider from the factory. It is not passed to the
        /// provider, which receives just the descriptor.
        /// </summary>
        public List<ProvisioningJobItem> LoadServerItems(DatabaseDescriptor databaseDescriptor, Guid compatiblityVersionId, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                var items = DataProviderFactory.Create(databaseDescriptor, compatiblityVersionId).RetrieveServerProvisioningJobItems(databaseDescriptor, out errorMessage);

                // A null or empty message counts as success, so whatever the provider returned is
                // passed on, including null or an empty list.
                if (String.IsNullOrEmpty(errorMessage))
                    return items;

                errorMessage = String.Format("Loading server provisioning job items failed. Version id: '{0}'. {1}", compatiblityVersionId, errorMessage);
                return null;
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on loading server provisioning job items. Version id: '{0}'.", compatiblityVersionId);
                return null;
            }
        }

        /// <summary>
        /// Unlike the list loaders, this method forwards package id, version id and job type to the
        /// provider, and the same version id also selects the provider.
        /// </summary>
        public ProvisioningJobItem LoadServerItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Int32 jobType, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                var item = DataProviderFactory.Create(databaseDescriptor, versionId).RetrieveServerProvisioningJobItem(databaseDescriptor, packageId, versionId, jobType, out errorMessage);

                if (!String.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = String.Format("Loading server provisioning job item failed. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, errorMessage);
                    return null;
                }

                return item;
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on loading server provisioning job item. Package id: '{0}'. Version id: '{1}'.", packageId, versionId);
                return null;
            }
        }

        /// <summary>
        /// Works like LoadServerItem but also narrows by targetName and calls the client retrieval.
        /// The failure text does not include jobType or targetName.
        /// </summary>
        public ProvisioningJobItem LoadClientItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Int32 jobType, String targetName, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                var item = DataProviderFactory.Create(databaseDescriptor, versionId).RetrieveClientProvisioningJobItem(databaseDescriptor, packageId, versionId, jobType, targetName, out errorMessage);

                if (!String.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = String.Format("Loading client provisioning job item failed. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, errorMessage);
                    return null;
                }

                return item;
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on loading client provisioning job item. Package id: '{0}'. Version id: '{1}'.", packageId, versionId);
                return null;
            }
        }

        public List<ProvisioningJobItem> LoadClientItems(DatabaseDescriptor databaseDescriptor, Guid compatiblityVersionId, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                // SQLite's job store is read by the provisioning job repository, which the factory below lacks.
                if (databaseDescriptor.DatabaseSystem == DatabaseSystemName.SQLite)
                    return ProvisioningJob.ProvisioningJobRepository.LoadClientItems(databaseDescriptor, compatiblityVersionId, out errorMessage)?.ToList();
                // Only systems other than SQLite reach this point. The SQLite branch above returns
                // the other repository's error text unchanged, without this method's "failed"
                // prefix, and the ?. operator yields null when that repository returns null.
                var items = DataProviderFactory.Create(databaseDescriptor, compatiblityVersionId).RetrieveClientProvisioningJobItems(databaseDescriptor, out errorMessage);

                if (String.IsNullOrEmpty(errorMessage))
                    return items;

                errorMessage = String.Format("Loading client provisioning job items failed. Version id: '{0}'. {1}", compatiblityVersionId, errorMessage);
                return null;
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on loading client provisioning job items. Version id: '{0}'.", compatiblityVersionId);
                return null;
            }
        }

        /// <summary>
        /// packageId is used only in error text; the provider receives just the descriptor and the
        /// job item.
        /// </summary>
        public void Save(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, ProvisioningJobItem jobItem, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                // Validation runs before a provider is created, so any exception it raises is
                // reported by the catch block before the provider is ever called.
                jobItem.Assert();

                DataProviderFactory.Create(databaseDescriptor, versionId).SaveProvisioningJobItem(databaseDescriptor, jobItem, out errorMessage);

                // errorMessage has already been assigned through the provider's out parameter, so
                // on success it stays exactly as the provider left it.
                if (!String.IsNullOrEmpty(errorMessage))
                    errorMessage = String.Format("The provisioning job item cannot be saved. Package id: '{0}'. Version id: '{1}'. {2} {3}", packageId, versionId, jobItem.ToLogMessage(), errorMessage);
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on saving provisioning job item. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, jobItem.ToLogMessage());
            }
        }

        /// <summary>
        /// As in Save, the package id only appears in messages, and the provider finds the item by
        /// jobItemId alone.
        /// </summary>
        public void Delete(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Guid jobItemId, out String errorMessage)
        {
            try
            {
                databaseDescriptor.Assert();
                Assertion.NotNull(jobItemId, () => jobItemId);

                DataProviderFactory.Create(databaseDescriptor, versionId).DeleteProvisioningJobItem(databaseDescriptor, jobItemId, out errorMessage);

                if (!String.IsNullOrEmpty(errorMessage))
                    errorMessage = String.Format("The provisioning job item cannot be deleted. Package id: '{0}'. Version id: '{1}'. {2} {3}", packageId, versionId, jobItemId, errorMessage);
            }
            catch (Exception exception)
            {
                // The job item id fills the third placeholder, matching the provider-failure
                // message above.
                errorMessage = exception.ToLogMessage("Error on deleting provisioning job item. Package id: '{0}'. Version id: '{1}'. {2}", packageId, versionId, jobItemId);
            }
        }
    }
}
