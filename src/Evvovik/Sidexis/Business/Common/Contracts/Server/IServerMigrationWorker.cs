using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Server
{
    /// <summary>
    /// Registers settings migration work as a synchronous part and an asynchronous part.
    /// </summary>
    public interface IServerMigrationWorker
    {
        /// <summary>
        /// Tests loaded DDP settings against DDP setttings defintions and performs automatic correction and migration if needed. 
        /// </summary>
        /// <param name="migrateSync">Syncronous part of setting migration operation.</param>
        /// <param name="migrateAsync">Asyncronous part of setting migration operation.</param>
        void RegtisterMigration(Action migrateSync, Action migrateAsync);
    }

}
