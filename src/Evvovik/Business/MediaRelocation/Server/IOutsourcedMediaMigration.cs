/*
 * Declares migration of outsourced media identified by their root Guid.
 */
using System;

namespace Evvovik.Business.MediaRelocation.Server
{
    public interface IOutsourcedMediaMigration
    {
        void Migrate(Guid mediaRootGuid);
    }
}
