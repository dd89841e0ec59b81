/*
 * Keeps a two-way mapping between original GUIDs and the replacements created for them during
 * copying, so a value can be looked up from either side. Add writes both dictionaries together,
 * and Remove and Clear change both, so each replacement points back to exactly one original.
 * Lookups that find no entry return the GUID they were given.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Maps UUIDs given and created during case copying operations in media
    /// sessions.
    /// </summary>
    internal sealed class CopiedSessionMap
    {
        #region Properties and fields

        private readonly Dictionary<Guid, Guid> _map;
        private readonly Dictionary<Guid, Guid> _inverseMap;

        public IReadOnlyDictionary<Guid, Guid> Map => _map;

        public IReadOnlyDictionary<Guid, Guid> InverseMap => _inverseMap;

        #endregion

        #region Construction

        public CopiedSessionMap()
        {
            _map = new Dictionary<Guid, Guid>();
            _inverseMap = new Dictionary<Guid, Guid>();
        }

        #endregion

        #region Methods

        public void Add(Guid original, Guid replacement)
        {
            // The first replacement registered for an original wins; adding the same original
            // again, even with a different replacement, is silently ignored.
            if (_map.ContainsKey(original))
                return;
            // A replacement that is already mapped from another original would break the
            // one-to-one inverse, so it is rejected with an exception.
            if (_inverseMap.ContainsKey(replacement))
            {
                // This should not happen.

                throw new FenterixInvalidDataException(
                    "In case a new pair of " + typeof(Guid).FullName + " instances is added, where the original value" +
                    "is not yet known, but the replacement is, there is a logical error in usage of the maps" +
                    "and data, hence, this is not allowed.");
            }

            _map[original] = replacement;
            _inverseMap[replacement] = original;
        }

        public Guid Get(Guid original)
        {
            Guid guid;

            // An unmapped GUID comes back unchanged, so callers can pass every ID through here
            // without checking whether it was copied.
            return Map.TryGetValue(original, out guid) ? guid : original;
        }

        public Guid GetInverse(Guid replacement)
        {
            Guid guid;

            if (InverseMap.TryGetValue(replacement, out guid))
            {
                return guid;
            }

            return replacement;
        }

        public void Remove(Guid original)
        {
            if (_map.ContainsKey(original))
            {
                // The replacement is read from the forward map before that entry is dropped;
                // reversing these two lines would lose the key needed to clean up the inverse map.
                _inverseMap.Remove(_map[original]);
                _map.Remove(original);
            }
        }

        public void Clear()
        {
            _map.Clear();
            _inverseMap.Clear();
        }

        #endregion

    }
}
