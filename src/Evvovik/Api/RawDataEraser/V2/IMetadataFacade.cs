/*
 * Loads, saves, checks for and deletes metadata held as streams, each addressed by an anchor Guid,
 * a namespace and a path.
 */
using System;
using System.IO;

namespace Evvovik.Api.RawDataEraser.V2 {

    public interface IMetadataFacade {
        Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);

        /// <summary>
        /// The caller supplies the stream that holds the content to save.
        /// </summary>
        void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream);

        bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);

        void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);
    }
}
