/*
 * Server-side caching strategy that caches nothing. Each lookup overload returns null, Add hands
 * back the model it received, and every removal method does nothing, so callers go through the
 * same caching calls without any state being kept.
 */
using System;
using System.Collections.Generic;

using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;


namespace VelnoLin.Business.MediaManagement
{
    /// @cond PRIVATE

    /// <summary>
    /// Media manager caching strategy for server side media handling
    /// </summary>
    public sealed class MediaManagerServerCachingStrategy : IMediaManagerCachingStrategy
    {
        /// <summary>
        /// Null is the cache-miss result here, as it is for the id and import-hash overloads.
        /// </summary>
        public IMediaBaseModel TryGetCachedModel(Guid guid)
        {
            return null;
        }

        public IMediaBaseModel TryGetCachedModel(int id)
        {
            return null;
        }

        public IMediaBaseModel TryGetCachedModel(string importHash)
        {
            return null;
        }

        /// <summary>
        /// Returns the same instance it was given, so a caller that uses the return value as the
        /// cached model keeps its own object.
        /// </summary>
        public IMediaBaseModel Add(IMediaBaseModel model)
        {
            return model;
        }

        public void RemoveModels(IEnumerable<IMediaBaseModel> models)
        {
        }

        public void RemoveModels(IEnumerable<Guid> models)
        {
        }

        public void RemoveAll()
        {
        }

        public void RemoveUnlocked()
        {
        }
    }
    /// @endcond
}
