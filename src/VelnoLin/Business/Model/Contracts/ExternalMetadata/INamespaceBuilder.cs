using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Builder for defining metadata for a namespace.
    /// </summary>
    public interface INamespaceBuilder
    {
        /// <summary>
        /// Defines a <paramref name="targetType"/> to have <paramref name="metadataType"/> as metadata available under <paramref name="targetKey"/> and/or <paramref name="metadataKey"/>.
        /// </summary>
        /// <typeparam name="TTarget">Typed target to define the metadata for</typeparam>
        /// <typeparam name="TTypedMetadata">Typed metadata to define as storage for target's metadata</typeparam>
        /// <param name="targetKey">Name of the subdirectory to store multiple metadata for the target</param>
        /// <param name="metadataKey">Name of the subdirectory that contains metadata JSON files</param>
        /// <returns></returns>
        INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(
            string targetKey, string metadataKey)
            where TTarget : IIdentifyable
            where TTypedMetadata : new();

        /// <summary>
        /// Defines a <paramref name="targetType"/> to have <paramref name="metadataType"/> as metadata available under <paramref name="targetKey"/> and/or <paramref name="metadataKey"/>.
        /// </summary>
        /// <param name="targetType">Typed system type of the metadata target</param>
        /// <param name="metadataType">Typed system type of the metadata target</param>
        /// <param name="targetKey">Name of the subdirectory to store multiple metadata for the target</param>
        /// <param name="metadataKey">Name of the subdirectory that only contains metadata JSON files</param>
        /// <returns></returns>
        INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey);
    }
}
