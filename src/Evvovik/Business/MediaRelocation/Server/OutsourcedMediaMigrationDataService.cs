namespace Evvovik.Business.MediaRelocation.Server
{
    using System;
    using System.ServiceModel;
    using VelnoLin.Data.Management.NHibernate.Contracts;
    using VelnoLin.Tools.Assertions;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Evvovik.Business.MediaRelocation.Contracts;

    /// <summary>
    /// Migrates Outsourced Media
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class OutsourcedMediaMigrationDataService : IOutsourcedMediaMigrationDataService
    {
        #region Fields

        /// <summary>
        /// The media migration
        /// </summary>
        private IOutsourcedMediaMigration _mediaMigration;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OutsourcedMediaMigrationDataService"/> class.
        /// </summary>
        /// <param name="sessionFactory">
        /// The data Session
        /// </param>
        /// <param name="pdataPath">
        /// The media Share Path
        /// </param>
        /// <param name="loggerService">
        /// The logger Service.
        /// </param>
        public OutsourcedMediaMigrationDataService(INHibernateSessionFactory sessionFactory, string pdataPath, ILoggerService loggerService)
        {
            // The service is hosted as a single WCF instance, so this one migration object serves
            // every call for the lifetime of the host; whatever state it keeps is shared across
            // requests.
            _mediaMigration = new OutsourcedMediaMigration(sessionFactory, pdataPath, loggerService);
        }

        #endregion

        #region IOutsourcedMediaMigrationDataService Implementation

        /// <summary>
        /// Migrates the specified container unique identifier.
        /// </summary>
        /// <param name="mediaRootGuid">
        /// The container unique identifier.
        /// </param>
        public void Migrate(Guid mediaRootGuid)
        {
            // An empty Guid is rejected here before any migration work starts, so the migration
            // itself never sees Guid.Empty.
            ArgumentAssert.NotEmptyGuid(mediaRootGuid, "mediaRootGuid");

            _mediaMigration.Migrate(mediaRootGuid);
        }

        #endregion
    }
}
