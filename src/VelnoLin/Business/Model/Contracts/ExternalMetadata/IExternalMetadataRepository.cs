using System;
using System.ServiceModel;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// This contract defines an interface for a content type independent access to patient/study based metadata without the need to access a fully featured patient database.
    /// </summary>
    [ServiceContract]
    public interface IExternalMetadataRepository
    {
        /// <summary>
        /// Searches for stored metadata for a list of <see cref="Guid"/>s.
        /// </summary>
        /// <param name="guids">A list of <see cref="Guid"/>s to search within the data storage</param>
        /// <returns>All metadata streams found for the given <see cref="Guid"/>s</returns>
        [OperationContract]
        string[] FindAllPathsForTargets(Guid[] guids);

        /// <summary>
        /// Searches for all metadata streams for a list of <see cref="Guid"/>s.
        /// </summary>
        /// <param name="guids">A list of <see cref="Guid"/>s to search within the data storage</param>
        /// <param name="metadataSystem">The metadata system to search within</param>
        /// <returns>All metadata streams found for the given <see cref="Guid"/>s</returns>
        [OperationContract]
        string[] FindSubPathsForTargets(Guid[] guids, MetadataSystem metadataSystem);

        /// <summary>
        /// Searches for all metadata streams for a list of <see cref="Guid"/>s.
        /// </summary>
        /// <param name="namespaceName">The namespace to search within</param>
        /// <param name="guid">The GUID to search for</param>
        /// <returns>All metadata streams found for the given <see cref="Guid"/></returns>
        [OperationContract]
        string[] FindAllMetadataStreamsForTarget(string namespaceName, Guid guid);
    }
}
