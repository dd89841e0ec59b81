/*
 * Cache of media models that can be looked up by Guid, integer id or import hash, the same keys
 * IMediaManager uses. Add returns a model, and removal goes by model list, by Guid list, all at
 * once, or only for unlocked entries.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IMediaManagerCachingStrategy
    {
        IMediaBaseModel TryGetCachedModel(System.Guid guid);

        IMediaBaseModel TryGetCachedModel(int id);

        IMediaBaseModel TryGetCachedModel(string importHash);

        IMediaBaseModel Add(IMediaBaseModel model);

        void RemoveModels(IEnumerable<IMediaBaseModel> models);

        void RemoveModels(IEnumerable<System.Guid> guids);

        void RemoveAll();

        void RemoveUnlocked();
    }
}
