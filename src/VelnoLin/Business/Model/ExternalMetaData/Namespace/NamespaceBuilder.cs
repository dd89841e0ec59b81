using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.ExternalMetaData.SchemaDefinition;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// NamespaceFactory that lets its user declare metadata types to create a referencing
    /// metadata schema for the user. (Builder-Pattern)
    /// </summary>
    public class NamespaceBuilder : INamespaceBuilder
    {
        /// <summary>
        /// The name is checked once at construction and is reused unchanged as the namespace name
        /// of every definition this builder produces.
        /// </summary>
        private readonly string _namespaceName;
        private readonly List<TableDefinition> _tableDefinitions;
        private bool _noTableDefined;
        
        public NamespaceBuilder(string namespaceName)
        {
            Assertion.NotNullOrEmpty(namespaceName, () => namespaceName);
            _namespaceName = namespaceName;
            _tableDefinitions = new List<TableDefinition>();
            _noTableDefined = true;
        }

        public NamespaceDefinition NamespaceDefinition
        {
            get
            {
                // Calling the getter before any DefineTypedMetadata call fails here instead of
                // returning a definition with no tables.
                if (_noTableDefined)
                {
                    throw new FenterixInvalidOperationException("At least one table has to be defined");
                }
                
                // A new NamespaceDefinition is created on every read, and it receives the
                // builder's own table list rather than a snapshot.
                return new NamespaceDefinition(_namespaceName, _tableDefinitions);
            }
        }

        /// <summary>
        /// Define a typed metadata instance meeting the requirements of <see cref="IAmTypedMetadata{T}"/>
        /// and <see cref="IIdentifyable"/> for <typeparamref name="TTarget"/> as target.
        /// </summary>
        /// <param name="targetKey">The aditional key used to uniquely store the metadata for a target
        /// (e.g. store Metadata for IMusic-Files under "ImageMetadata").
        /// </param>
        /// <param name="metadataKey">The metadata key.</param>
        /// <typeparam name="TTarget">The target type - must  have an guid identifier and can have any primitive type property.</typeparam>
        /// <typeparam name="TTypedMetadata">The typed metadata - must have at least one 0:1-n relation to a target object and may have any number of primitive type properties</typeparam>
        /// <returns>The initalised namespace-factory</returns>
        public INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(string targetKey, string metadataKey) where TTarget : IIdentifyable
            where TTypedMetadata : new()
        {
            // This generic overload only adds compile-time constraints and then forwards to the
            // Type-based overload.
            return DefineTypedMetadata(typeof(TTarget), typeof(TTypedMetadata), targetKey, metadataKey);
        }

        /// <summary>
        /// Define a typed metadata instance meeting the requirements of <see cref="IAmTypedMetadata{T}"/>
        /// and <see cref="IIdentifyable"/> for <paramref name="targetType"/> as target.
        /// </summary>
        /// <param name="targetType">The target type of the metadata - must have a guid identifier 
        /// and can have any primitive type property.</param>
        /// <param name="metadataType">The metadata type - may have any primitve type property and at least one relation to the target</param>
        /// <param name="targetKey">The target key.</param>
        /// <param name="metadataKey">The metadata key.</param>
        /// <returns>The initalised namespace-factory</returns>
        public INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey)
        {
            // The flag is cleared before the table is added, and no argument is checked here, so
            // null types or keys reach TableDefinition unchanged.
            _noTableDefined = false;
            // Definitions are appended in call order, and repeating the same target and metadata
            // pair adds a second entry.
            _tableDefinitions.Add(new TableDefinition(targetType, targetKey, metadataType, metadataKey));

            // Returning the builder itself lets calls be chained.
            return this;
        }
    }
}
