/*
 * Holds an NHibernate data repository and a logger fetched for the runtime type of the instance,
 * and exposes both read-only once construction finishes.
 */
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Business.MediaRelocation.Server
{
    public class DataMigrationStrategy
    {
        private readonly NHibernateDataRepository _sidexisRepository;

        internal DataMigrationStrategy(INHibernateSessionFactory sessionFactory, ILoggerService loggerService)
        {
            // A null session factory is accepted, and the repository field then stays null, so
            // callers of SidexisRepository must handle a null result.
            if (sessionFactory != null)
                _sidexisRepository = new NHibernateDataRepository(sessionFactory, loggerService);

            Logger = loggerService.GetLogger(GetType());
        }

        public NHibernateDataRepository SidexisRepository => _sidexisRepository;

        public ILogger Logger { get; private set; }
    }
}
