using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines a namespace for handling metadata for patients.
    /// </summary>
    public interface INamespace
    {
        #region Public async methods

        /// <summary>
        /// Loads a <see cref="object">metadata object</see> for the patient's GUID.
        /// </summary>
        /// <param name="targetGuid">[D]The patient's GUID</param>
        /// <param name="targetType">[D]The type of the target the metadata belongs to</param>
        /// <param name="metadataType">[D]The type of metadata stored for the patient</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Returns an instance of type <paramref name="metadataType"/> assigned to the target guid.</returns>
        /// <exception cref="ArgumentException">Will be throw when no metadata is found for s<paramref name="targetGuid"/> and <paramref name="metadataType"/>.</exception>
        Task<object> LoadMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken = default);

        /// <summary>
        /// Tries to load a <see cref="object">metadata object</see> for a specific <paramref name="targetGuid">target's GUID</paramref>.
        /// </summary>
        /// <param name="targetGuid">[D]The target's GUID</param>
        /// <param name="targetType">[D]The type of the target the metadata belongs to</param>
        /// <param name="metadataType">[D]The type of metadata stored for the target</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Returns the meta data if given, null otherwise</returns>
        Task<object> TryLoadMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Stores the <paramref name="metadata">metadata for a patient defined by its GUID</paramref>. Metadata is stored through S4OMS.
        /// </summary>
        /// <param name="metadata">[D]The metadata object to store</param>
        /// <param name="targetGuid">[O]GUID of the target the metadata belongs to</param>
        /// <param name="targetType">[D]The targets type</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        Task StoreMetadataForAsync(object metadata, Type targetType, Guid targetGuid, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the <paramref name="metadata">metadata for a <paramref name="targetGuid"/> and <paramref name="metadataType"/></paramref>.
        /// </summary>
        /// <param name="targetGuid">[D]GUID of the target the metadata belongs to</param>
        /// <param name="targetType">[D]The targets type</param>
        /// <param name="metadataType">[O]The type of the metadata</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Returns all the deleted metadata JSON streams as a list</returns>
        Task<IEnumerable<string>> DeleteMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken = default);

        #endregion

        #region Public sync methods

        /// <summary>
        /// Loads a <see cref="object">metadata object</see> for the patient's GUID.
        /// </summary>
        /// <param name="targetGuid">The patient's GUID</param>
        /// <param name="targetType">The type of the target the metadata belongs to</param>
        /// <param name="metadataType">The type of metadata stored for the patient</param>
        /// <returns>Returns an instance of type <paramref name="metadataType"/> assigned to the target guid.</returns>
        /// <exception cref="ArgumentException">Will be throw when no metadata is found for s<paramref name="targetGuid"/> and <paramref name="metadataType"/>.</exception>
        object LoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        /// <summary>
        /// Tries to load a <see cref="object">metadata object</see> for a specific <paramref name="targetGuid">target's GUID</paramref>.
        /// </summary>
        /// <param name="targetGuid">The target's GUID</param>
        /// <param name="targetType">The type of the target the metadata belongs to</param>
        /// <param name="metadataType">The type of metadata stored for the target</param>
        /// <returns>Returns the meta data if given, null otherwise</returns>
        object TryLoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        /// <summary>
        /// Checks if particular metadata is available.
        /// </summary>
        /// <param name="targetGuid">The target's GUID</param>
        /// <param name="targetType">The type of the target the metadata belongs to</param>
        /// <param name="metadataType">The type of metadata stored for the target</param>
        /// <returns>True if metadata is available for entity referenced by sevice Guid</returns>
        bool HasMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        /// <summary>
        /// Stores the <paramref name="metadata">metadata for a particular <paramref name="targetGuid">target</paramref></paramref>. Metadata is stored through S4OMS.
        /// </summary>
        /// <param name="metadata">The metadata object to store</param>
        /// <param name="targetGuid">GUID of the target the metadata belongs to</param>
        /// <param name="targetType">The targets type</param>
        void StoreMetadataFor(object metadata, Type targetType, Guid targetGuid);

        /// <summary>
        /// Deletes the <paramref name="metadata">metadata for a patient defined by its GUID</paramref>.
        /// </summary>
        /// <param name="targetGuid">The target's GUID</param>
        /// <param name="targetType">The type of the target the metadata belongs to</param>
        /// <param name="metadataType">The type of the metadata</param>
        /// <returns>Returns all the deleted metadata JSON streams as a list</returns>
        IEnumerable<string> DeleteMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        /// <summary>
        /// Deletes the all <paramref name="metadata"/> referenced by the given MediumGuid and PDataPath directly from the RavenStore.
        /// </summary>
        /// <param name="mediumGuid">The GUID of the medium</param>
        /// <param name="pdataPath">The private data path</param>
        /// <returns>Returns all the deleted metadata JSON streams as a list</returns>
        IEnumerable<string> DeleteMetadata(Guid mediumGuid, string pdataPath);

        /// <summary>
        /// Gets the virtual path of the JSON file
        /// </summary>
        /// <param name="targetGuid">The target's Guid</param>
        /// <param name="targetType">The type of target the metadata belongs to</param>
        /// <param name="metadataType">The type of the metadata</param>
        /// <returns></returns>
        string GetVirtualPath(Guid targetGuid, Type targetType, Type metadataType);

        #endregion

        /// <summary>
        /// The function receives the stored XDocument and returns the one to load, which lets older
        /// stored formats be upgraded while they are read.
        /// </summary>
        object DoLoadWithMigration(Guid targetGuid, Type targetType, Type metadataType, Func<XDocument, XDocument> migrationFunction);
    }
}
