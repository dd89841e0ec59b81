using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// Repository that can hold and define namespaces
    /// </summary>
    public class NamespaceRepository : INamespaceRepository, INamespaceDefiner, INamespaceLocator
    {
        /// <summary>
        /// Builders are added without taking _namespacesLock, so defining namespaces and looking
        /// them up are not synchronised with each other.
        /// </summary>
        private readonly IDictionary<string, NamespaceBuilder> _builders;
        private readonly ILoggerService _loggerService;
        private readonly Lazy<IChunkService> _metaDataFacade;
        private readonly object _namespacesLock;
        private readonly IExternalMetadataRepository _externalMetadataRepository;
        private readonly IDictionary<string, INamespace> _namespaces;

        public NamespaceRepository(Func<IChunkService> chunkService, ILoggerService loggerService, IExternalMetadataRepository externalMetadataRepository)
        {
            _namespacesLock = new object();
            Assertion.NotNull(chunkService, () => chunkService);
            Assertion.NotNull(loggerService, () => loggerService);
            // The chunk service factory runs only when the first namespace is materialised, so
            // constructing the repository does not resolve it.
            _metaDataFacade = new Lazy<IChunkService>(chunkService);
            _namespaces = new Dictionary<string, INamespace>();
            _builders = new Dictionary<string, NamespaceBuilder>();
            this._loggerService = loggerService;
            // Unlike the other dependencies, this one is not asserted and may be null.
            this._externalMetadataRepository = externalMetadataRepository;
        }
        
        /// <summary>
        /// Define a new unique namespace for a name that does not exist yet
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public INamespaceBuilder DefineNamespaceFor(string name)
        {
            // The loop body runs at most once, either breaking or throwing, so it acts as a plain
            // duplicate check.
            while(true)
            {
                if (!NamespaceIsDefinedFor(name))
                {
                    break;
                }

                throw new FenterixDuplicateDataException("Namespace already added");
            }

            var factory = new NamespaceBuilder(name);

            // Dictionary.Add would also throw on a duplicate key, but the check above turns that
            // into a domain exception.
            _builders.Add(name, factory);

            return factory;
        }

        public List<string> DeleteMetadata(Guid mediumId, string pdataPath)
        {
            List<string> namespaceGuids = new List<string>();
            List<INamespace> namespaceCopies = new List<INamespace>();

            // Only namespaces already materialised through GetNamespaceFor are copied, so defined
            // but never requested namespaces are skipped.
            lock(_namespacesLock)
            {
                namespaceCopies.AddRange(_namespaces.Select(nameSpace => nameSpace.Value));
            }

            // The per-namespace deletes run outside the lock, on the copy, so slow storage work
            // does not block lookups.
            foreach(INamespace nameSpace in namespaceCopies)
            {
                // The results of every namespace are concatenated in dictionary order, and no
                // duplicates are removed.
                namespaceGuids.AddRange(nameSpace.DeleteMetadata(mediumId, pdataPath));
            }

            return namespaceGuids;
        }

        /// <summary>
        /// Try to retrieve a namespace using the name
        /// </summary>
        /// <param name="name">The name of the namespace</param>
        /// <returns>The namespace object responsible for caching, querying and serializing to and from storage</returns>
        /// <exception cref="FenterixElementNotFoundException">Will be thrown when the name has not been defined before</exception>
        public INamespace GetNamespaceFor(string name)
        {
            while(true)
            {
                // A name must have been defined before it is looked up; the namespace itself is
                // built lazily on the first request.
                if (NamespaceIsDefinedFor(name))
                {
                    lock (_namespacesLock)
                    {
                        if (!_namespaces.ContainsKey(name))
                        {
                            // Reading NamespaceDefinition here throws if the builder has no
                            // tables, so an empty namespace fails on first lookup rather than at
                            // definition.
                            _namespaces.Add(name, new Namespace(_builders[name].NamespaceDefinition, _metaDataFacade.Value, _loggerService, _externalMetadataRepository));
                        }
                    }

                    break;
                }

                throw new FenterixElementNotFoundException("Namespace not defined.");
            }

            // This read takes the lock; the entry was added just above and is never
            // removed.
            lock (_namespacesLock)
            {
                return _namespaces[name];
            }
        }
        
        /// <summary>
        /// Check whether a namespace has been defined with the specified name
        /// </summary>
        /// <param name="name">The name for the namespace</param>
        /// <returns>a boolean showing whether the namespace really exists</returns>
        public bool NamespaceIsDefinedFor(string name)
        {
            // A name counts as defined once a builder exists, even before any table is declared on
            // it.
            return _builders.ContainsKey(name);
        }
    }
}
