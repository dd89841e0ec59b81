using System;
using System.Collections.Generic;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Guid of this object is used to map a unique instance to be persisted.
    /// </summary>
    public interface ISessionPersistenceAware : IIdentifyable
    {
        /// <summary>
        /// Returns the nested objects that also take part in persistence, so Guid and key remapping
        /// can reach the whole object tree.
        /// </summary>
        IEnumerable<ISessionPersistenceAware> GetPersistenceObjects();

        void ResetGuid();
        /// <summary>
        /// Rewrites references from old Guids to new ones once ResetGuid has reassigned identities,
        /// for example when a session is saved as a copy.
        /// </summary>
        void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map);
        void UpdateGuid(Guid newGuid);
        void UpdateKey(int newKey);
        void ResetKey();
        void ClearKey();
    }
}
