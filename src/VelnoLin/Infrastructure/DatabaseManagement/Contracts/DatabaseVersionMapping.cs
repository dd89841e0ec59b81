/*
 * Looks up the database schema version for a product version id, using a dictionary built once
 * from SidexisProductInformation.Sidexis4ProductVersions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class DatabaseVersionMapping
    {
        /// <summary>
        /// Sidexis411.VersionId maps to 5.2; an id not in the list throws KeyNotFoundException.
        /// </summary>
        public static Version MapToDatabaseSchemaVersion(this Guid sidexis4VersionId)
        {
            if (!_sidexisDbVersionMap.TryGetValue(sidexis4VersionId, out var sidexisDbVersion))
            {
                throw new KeyNotFoundException($"No database schema version found for sidexis 4 version id: '{sidexis4VersionId}'.");
            }
            return sidexisDbVersion;
        }

        /// <summary>
        /// VersionId values must be unique, or ToDictionary throws when the class is first used.
        /// </summary>
        private static readonly IDictionary<Guid, Version> _sidexisDbVersionMap = SidexisProductInformation
            .Sidexis4ProductVersions
            .ToDictionary(keySel => keySel.VersionId, elemSel => elemSel.DbVersion);
    }
}
