/*
 * Resolves a namespace by name, then loads or stores typed metadata for a target Guid inside it,
 * with the type argument T as part of the key.
 */
using System;

namespace Evvovik.Api.RawDataEraser.V2 {

    public interface INamespaceFacade {

        /// <summary>
        /// TTypedMetadata must be a reference type with a parameterless constructor.
        /// </summary>
        TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(Guid targetGuid) where T : class where TTypedMetadata : class, new();

		void StoreMetadataFor<T, TTypedMetadata>(Guid targetGuid, TTypedMetadata metadata) where T : class where TTypedMetadata : class, new();
	}

    public interface INamespaceLocatorFacade {

        INamespaceFacade GetNamespaceFor(string name);
    }
}
