using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport.FileImport {
    /// <summary>
    /// Transforms various formats to a generic importing format.
    /// </summary>
    public interface IThirdPartyImporter {
        /// <summary>
        /// Converts the original format into the generic importing schema.
        /// </summary>
        /// <param name="paths">All the paths needed for a import.</param>
        IReadOnlyCollection<MediaInfo> GatherThirdPartyVolume(string[] paths);
    }
}
