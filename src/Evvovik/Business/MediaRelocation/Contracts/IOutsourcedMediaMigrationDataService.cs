using System;
using System.ServiceModel;

namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// The server's service "mediaMigration": once the files of an outsourced media tree are back on
    /// the media share, it marks the tree's records as no longer outsourced.
    /// </summary>
    [ServiceContract]
    public interface IOutsourcedMediaMigrationDataService
    {
        [OperationContract]
        void Migrate(Guid mediaRootGuid);
    }
}
