using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines an interface for patient based metadata storage that is independant of the system ganglia and which
    /// can be used e.g. in a standalone environment like proxy where no patient database is available.
    /// </summary>
    public interface INamespaceRepository : INamespaceDefiner, INamespaceLocator
    {
        /// <summary>
        /// Deletes the all <paramref name="metadata"/> referenced by the given MediumGuid and PDataPath directly from the RavenStore.
        /// </summary>
        /// <param name="mediumId">The GUID of the medium</param>
        /// <param name="pdataPath">The private data path</param>
        /// <returns>Returns all the deleted metadata JSON streams as a list</returns>
        List<string> DeleteMetadata(Guid mediumId, string pdataPath);
    }
}
