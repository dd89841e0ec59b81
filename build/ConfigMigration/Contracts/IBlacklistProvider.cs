/*
 * Contract for loading lists of blacklisted program names and GUIDs.
 */
using System;
using System.Collections.Generic;

namespace ConfigMigration.Contracts
{
    public interface IBlacklistProvider
    {
        IEnumerable<string> Programs { get; }
        IEnumerable<Guid> Guids { get; }
        void LoadLists();
    }
}
