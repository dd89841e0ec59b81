using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.CadCam
{
    /// <summary>
    /// Hands out the ids of annotation models: per model type, each id once, counting up from 1.
    /// </summary>
    public sealed class ModelIdsGenerator
    {
        private readonly Dictionary<Type, int> _lastIds = new Dictionary<Type, int>();

        public static ModelIdsGenerator Instance { get; } = new ModelIdsGenerator();

        public int GetNextNonQueuedId(Type modelType)
        {
            lock (_lastIds)
            {
                _lastIds.TryGetValue(modelType, out var lastId);
                _lastIds[modelType] = lastId + 1;
                return lastId + 1;
            }
        }
    }
}
