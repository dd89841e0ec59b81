using System;

namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// Handles access to metadata belonging to an anchor object
    /// </summary>
    /// <typeparam name="TAnchor">Type of the object this gateway is providing access to</typeparam>
    /// <typeparam name="TMetadata">Type of the metadata that can be stored for TAnchor</typeparam>
    public interface IMetadataGateway<TAnchor, TMetadata>
    {
        /// <summary>
        /// Loads the metadata for a specific anchor object 
        /// </summary>
        /// <param name="target">The anchor object for which the metadata is to be (ty to )load</param>
        /// <returns>Retrieved metadata or the default value (=new TMetadata) if no metadata could be retrieved</returns>
        TMetadata TryLoadMetadataFor(TAnchor target);

        /// <summary>
        /// Checks if metadata is present for a specific anchor object
        /// </summary>
        /// <param name="target">Anchor object</param>
        /// <returns>True if metadata is present</returns>
        bool HasMetadataFor(TAnchor target);

        /// <summary>
        /// Stores the metadata object for a specific anchor object
        /// </summary>
        /// <param name="target">The anchor object for which the metadata object is to be stored</param>
        /// <param name="metadata">The metadata object to be stored</param>
        void StoreMetadataFor(TAnchor target, TMetadata metadata);

        /// <summary>
        /// Deletes the metadata object for a specific anchor object
        /// </summary>
        /// <param name="target">The anchor object for which the metadata object is to be deleted</param>
        void DeleteMetadataFor(TAnchor target);
    }

    /// <summary>
    /// Abstraction of a named, type-safe metadata namespace
    /// </summary>
    public interface INamespace
    {
        /// <summary>
        /// Creates a metadata gateway object for a specific anchor type
        /// </summary>
        /// <typeparam name="TAnchor">Anchor type later passed to the gateway</typeparam>
        /// <typeparam name="TMetadata">Metadata type (handled by this particular namespace)</typeparam>
        /// <param name="getId">Delegate used to retrieve a unique identifier for a specific instance of the anchor type</param>
        /// <param name="containsBinaryData">Flag if the metadata object possibly contains binary data</param>
        /// <returns>A metadata gateway object usable to store or load metadata</returns>
        IMetadataGateway<TAnchor, TMetadata> CreateGateway<TAnchor, TMetadata>(Func<TAnchor, Guid> getId, bool containsBinaryData = false)
            where TAnchor : class
            where TMetadata : class, new();
    }

    /// <summary>
    /// Methods to set up and parameterize a metadata namespace
    /// </summary>
    public interface INamespaceBuilder
    {
        /// <summary>
        /// Associates a metadata type with a target type
        /// </summary>
        /// <typeparam name="TTarget">Target type of the metadata (namespace args: Target Type)</typeparam>
        /// <typeparam name="TTypedMetadata">Type of metadata provided in the namespace (namespace args: Metadata Type)</typeparam>
        /// <param name="targetKey">An identifier of the target type (namespace args: Reference Path)</param>
        /// <param name="metadataKey">An identifier of the metadata type (namespace args: Metadata Path)</param>
        /// <returns>The namespace builder object - allowing for chained calls to DefineTypedMetadataFor</returns>
        INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(string targetKey, string metadataKey)
            where TTypedMetadata: new();

        /// <summary>
        /// Associates a metadata type with a target type
        /// </summary>
        /// <param name="targetType">Target type of the metadata (namespace args: Target Type)</param>
        /// <param name="metadataType">Type of metadata provided in the namespace; must have a parameterless constructor (namespace args: Metadata Type)</param>
        /// <param name="targetKey">An identifier of the target type (namespace args: Reference Path)</param>
        /// <param name="metadataKey">An identifier of the metadata type (namespace args: Metadata Path)</param>
        /// <returns>The namespace builder object - allowing for chained calls to DefineTypedMetadataFor</returns>
        INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey);
    }

    /// <summary>
    /// Type serving the defining of new metadata _namespaces_
    /// </summary>
    public interface INamespaceDefiner
    {
        /// <summary>
        /// Sets up a new namespace with the specified unique name and returns a builder object enabling the definition of metadata assignments
        /// </summary>
        /// <param name="name">Name of the namespace -> albs tag: name</param>
        /// <returns>Namespace builder object</returns>
        INamespaceBuilder DefineNamespaceFor(string name);
    }

    /// <summary>
    /// Type responsible for locating metadata _namespaces_
    /// </summary>
    public interface INamespaceLocator
    {
        /// <summary>
        /// Checks if a namespace is known to the system
        /// </summary>
        /// <param name="name">Name of the namespace to be checked for</param>
        /// <returns>True if namespace could be found</returns>
        bool NamespaceIsDefinedFor(string name);

        /// <summary>
        /// Returns the namespace object for a specific namespace name
        /// </summary>
        /// <param name="name">Name of the namespace to look for</param>
        /// <returns>Located namespace object</returns>
        INamespace GetNamespaceFor(string name);
    }
}
