using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for execution jobs in a sqlite database used in the seed client database.
    /// </summary>
    public interface IProvisioningJobDataProvider
    {
        /// <summary>
        /// Persists a provisioning job item.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that will be edited with the provided job item.</param>
        /// <param name="item">Specifies an instance of a provisioning job item that will be persisted into the database.</param>
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        void SaveProvisioningJobItem(DatabaseDescriptor databaseDescriptor, ProvisioningJobItem item, out string errorMessage);

        /// <summary>
        /// Deletes a provisioning job item from a provided sqlite database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that will be edited with the provided job item.</param>
        /// <param name="itemId">Specifies the item identifier of the job item that will be deleted.</param>
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        void DeleteProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid itemId, out string errorMessage);

        /// <summary>
        /// Retrieves a certain server provisioning job item defined by the provided job properties.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that content will used for retrieving the job item.</param>
        /// <param name="packageId">Specifies the unqiue identifier of the package.</param>
        /// <param name="versionId">Specifies the unqiue identifier of the version.</param>
        /// <param name="jobType">Specifies the job type as an integer value.</param> 
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        /// <returns>Returns a provisioning job item retrieved from the database.</returns>
        ProvisioningJobItem RetrieveServerProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, out string errorMessage);

        /// <summary>
        /// Retrieves all server provisioning job items from the provided sqlite database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that content will used for retrieving the job item.</param>
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        /// <returns>Returns all provisioning job items retrieved from the database.</returns>
        IEnumerable<ProvisioningJobItem> RetrieveServerProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage);

        /// <summary>
        /// Retrieves a certain client provisioning job item defined by the provided job properties from the provided sqlite database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that content will used for retrieving the job item.</param>
        /// <param name="packageId">Specifies the unqiue identifier of the package.</param>
        /// <param name="versionId">Specifies the unqiue identifier of the version.</param>
        /// <param name="jobType">Specifies the job type as an integer value.</param> 
        /// <param name="targetName">Specifies the target name of the client location.</param>
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        /// <returns>Returns a provisioning job item retrieved from the database.</returns>
        ProvisioningJobItem RetrieveClientProvisioningJobItem(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, int jobType, string targetName, out string errorMessage);

        /// <summary>
        /// Retrieves all client provisioning job items from the provided sqlite database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for the sqlite database that content will used for retrieving the job item.</param>
        /// <param name="errorMessage">Returns an error if it occurred.</param>
        /// <returns>Returns all provisioning job items retrieved from the database.</returns>
        IEnumerable<ProvisioningJobItem> RetrieveClientProvisioningJobItems(DatabaseDescriptor databaseDescriptor, out string errorMessage);
    }
}
