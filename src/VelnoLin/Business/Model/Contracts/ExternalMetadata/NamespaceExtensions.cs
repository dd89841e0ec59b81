using VelnoLin.Tools;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Contains dependency-related extensions for <see cref="INamespace"/>(s).
    /// </summary>
    public static class NamespaceExtensions
    {
        /// <summary>
        /// Resolves typed <see cref="IExtendedMetadata"/> metadata for the given target.
        /// This method will throw an exception if the metadata could not be resolved.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="target">The target.</param>
        /// <returns>The metadata or null.</returns>
        public static TTypedMetadata LoadMetadataFor<T, TTypedMetadata>(this INamespace @namespace, T target)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // Uses the target's Guid with T as the target type; a null target throws
            // NullReferenceException here before any lookup.
            return @namespace.LoadMetadataFor<T, TTypedMetadata>(target.Guid);
        }

        /// <summary>
        /// Resolves typed <see cref="IExtendedMetadata"/> metadata for the given target.
        /// This method will return null if the metadata could not be resolved.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="target">The target.</param>
        /// <returns>The metadata or null.</returns>
        public static TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(this INamespace @namespace, T target)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // Same as the throwing variant except a failed lookup yields null; a null target still
            // throws here.
            return @namespace.TryLoadMetadataFor<T, TTypedMetadata>(target.Guid);
        }

        /// <summary>
        /// Resolves typed <see cref="IExtendedMetadata"/> metadata for the given target guid.
        /// This method will throw an exception if the metadata could not be resolved.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="targetGuid">The target guid.</param>
        /// <returns>The metadata or null.</returns>
        public static TTypedMetadata LoadMetadataFor<T, TTypedMetadata>(this INamespace @namespace, System.Guid targetGuid)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // The result is cast to TTypedMetadata; a stored object of another type raises
            // InvalidCastException instead of returning null.
            return (TTypedMetadata) @namespace.LoadMetadataFor(targetGuid, typeof(T), typeof(TTypedMetadata));
        }

        /// <summary>
        /// Resolves typed <see cref="IExtendedMetadata"/> metadata for the given target guid.
        /// This method will null if the metadata could not be resolved.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="targetGuid">The target guid.</param>
        /// <returns>The metadata or null.</returns>
        public static TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(this INamespace @namespace, System.Guid targetGuid)
            where T : class
            where TTypedMetadata : class, new()
        {
            // T is only required to be a class here, so types that are not IIdentifyable can be
            // looked up by Guid.
            return (TTypedMetadata) @namespace.TryLoadMetadataFor(targetGuid, typeof(T), typeof(TTypedMetadata));
        }

        /// <summary>
        /// Checks wether there is metadata existent or not for the given target instance.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="target">The target instance.</param>
        /// <returns>True if there is metadata existent, otherwise false.</returns>
        public static bool HasMetadataFor<T, TTypedMetadata>(this INamespace @namespace, T target)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // Lookup key is the Guid together with both type arguments; the same Guid under
            // another T or metadata type counts as absent.
            return @namespace.HasMetadataFor(target.Guid, typeof(T), typeof(TTypedMetadata));
        }

        /// <summary>
        /// Checks wether there is metadata existent or not for the given target type and guid.
        /// </summary>
        /// <typeparam name="T">The dependent target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The extended metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="guid">The given target guid.</param>
        /// <returns>True if there is metadata existent, otherwise false.</returns>
        public static bool HasMetadataFor<T, TTypedMetadata>(this INamespace @namespace, System.Guid guid)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // Same check as the instance overload, for callers that hold only the Guid.
            return @namespace.HasMetadataFor(guid, typeof(T), typeof(TTypedMetadata));
        }

        /// <summary>
        /// Will store the given metadata for the given target. The target type will not be checked here, because it is impossible to check the type of interfaces.
        /// Or getting the type of an interface. AOP would be needed for that!
        /// </summary>
        /// <typeparam name="T">The target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="target">The target instance.</param>
        /// <param name="metadata">The metadata instance.</param>
        public static void StoreMetadataFor<T, TTypedMetadata>(this INamespace @namespace, T target, TTypedMetadata metadata)
            where T : class, IIdentifyable
            where TTypedMetadata : class, new()
        {
            // The metadata type is taken from the runtime value inside StoreMetadataFor, not from
            // TTypedMetadata; note the argument order differs from the load and delete calls.
            @namespace.StoreMetadataFor(metadata, typeof(T), target.Guid);
        }

        /// <summary>
        /// Deletes the metadata depending on the given target type and target guid.
        /// If there isn't any metadata for the given target type and guid, the assertion will throw.
        /// </summary>
        /// <typeparam name="T">The target type.</typeparam>
        /// <typeparam name="TTypedMetadata">The metadata type.</typeparam>
        /// <param name="namespace">The namespace to operate on.</param>
        /// <param name="targetGuid">The target guid.</param>
        public static void DeleteMetadataFor<T, TTypedMetadata>(this INamespace @namespace, System.Guid targetGuid)
            where T : class
            where TTypedMetadata : class, new()
        {
            // T is only constrained to class, matching TryLoadMetadataFor, so non-IIdentifyable
            // targets can be deleted by Guid.
            @namespace.DeleteMetadataFor(targetGuid, typeof(T), typeof(TTypedMetadata));
        }
    }
}
