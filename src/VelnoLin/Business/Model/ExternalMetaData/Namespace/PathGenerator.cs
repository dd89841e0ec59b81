using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// Factory class used to define virtual paths used in this context.
    /// </summary>
    public class PathGenerator
    {
        public const string RootPath = "Metadata";

        /// <summary>
        /// Generate a virtual path for a <paramref name="namespaceName"/>, a <paramref name="targetGuid"/> and
        /// additional parameters required to distinguish metadata for an object. The virtual path can then
        /// be used to store metadata in different sql columns, container or even virtualised file systems
        /// local or on various clouds.
        /// </summary>
        /// <param name="namespaceName">The namespace name.</param>
        /// <param name="targetGuid">The <see cref="Guid"/> identifier of the object the metadata is for.</param>
        /// <param name="targetKey">The target key.</param>
        /// <param name="metadataKey">The metadata key.</param>
        /// <returns>A string representing the virtual path which can identify a unique object where metadata can be stored.</returns>
        public string GetVirtualPathForMetadata(string namespaceName, Guid targetGuid, string targetKey, string metadataKey)
        {
            // The first four characters of the "D" guid form a bucket folder. For example,
            // 1a2b3c4d-… with namespace "Ns", target key "T" and metadata key "M" yields
            // Metadata\Ns\1a2b\1a2b3c4d-…\T_M.metadata.xml.
            return string.Concat(RootPath,$"\\{namespaceName}\\{targetGuid.ToString("D").Substring(0,4)}\\{targetGuid}\\{targetKey}_{metadataKey}.metadata.xml");
        }

        /// <summary>
        /// Gets the virtual path for namespace and Guid.
        /// </summary>
        /// <param name="namespaceName">Name of the namespace.</param>
        /// <param name="targetGuid">The target unique identifier.</param>
        /// <returns>A path representing the virtual path up the to Guid</returns>
        public string GetVirtualPath(string namespaceName, Guid targetGuid)
        {
            // The trailing backslash makes this the directory prefix shared by the metadata and
            // stream paths of one target.
            return string.Concat(RootPath, $"\\{namespaceName}\\{targetGuid.ToString("D").Substring(0, 4)}\\{targetGuid}\\");
        }

        /// <summary>
        /// Gets the virtual path for a stream with namespace, targetGuid, property name, index and a targetName
        /// </summary>
        /// <param name="namespaceName">Name of the namespace.</param>
        /// <param name="targetGuid">The target unique identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="index">The index.</param>
        /// <param name="targetName">Name of the target.</param>
        /// <returns>A string that represents a virtual path to a stream.</returns>
        public string GetVirtualPathForStream(string namespaceName, Guid targetGuid, string propertyName, int index, string targetName)
        {
            // The index is appended directly to the property name with no separator, so "Img" with
            // index 2 gives Img2, which could collide with a property literally named "Img2" at
            // index 0.
            return string.Concat(RootPath, $"\\{namespaceName}\\{targetGuid.ToString("D").Substring(0, 4)}\\{targetGuid}\\{targetName}_{propertyName}{index}.metadata.stream");
        }
    }
}
