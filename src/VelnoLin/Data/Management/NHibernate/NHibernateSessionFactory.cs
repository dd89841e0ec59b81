using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Cfg;
using VelnoLin.Data.Management.NHibernate.Contracts;
using System;
using System.Data.Common;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace VelnoLin.Data.Management.NHibernate
{
    public class NHibernateSessionFactory : INHibernateSessionFactory
    {
        private static readonly object _poolLock = new object();
        private static SQLiteConnection _pooledConnection;
        
        private readonly string _configFilePath;
        private readonly IConfigurationUnprotector _configurationUnprotector;
        private readonly Lazy<ISessionFactory> _sessionFactory;
        
        public NHibernateSessionFactory(string configFilePath, IConfigurationUnprotector configurationUnprotector = null)
        {
            if (string.IsNullOrWhiteSpace(configFilePath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(configFilePath));
            
            _configFilePath = configFilePath;
            _configurationUnprotector = configurationUnprotector;

            // Building is deferred to first use, so a bad settings file surfaces on the first
            // session or metadata call, not in the constructor.
            _sessionFactory = new Lazy<ISessionFactory>(ConfigureSessionFactory);
        }
        
        public ISession GetNewSession()
        {
            return _sessionFactory.Value.OpenSession();
        }

        public IStatelessSession GetNewStatelessSession()
        {
            return _sessionFactory.Value.OpenStatelessSession();
        }

        public string GetTableName(string dtoName)
        {
            var classMetadata = _sessionFactory.Value.GetClassMetadata(dtoName) as global::NHibernate.Persister.Entity.AbstractEntityPersister;
            return classMetadata == null ? string.Empty : classMetadata.TableName;
        }

        public bool HasChildCollection(string dtoName)
        {
            // An unknown name gives null metadata and throws on the loop below, unlike
            // GetTableName, which returns an empty string.
            var metadata = _sessionFactory.Value.GetClassMetadata(dtoName);
            foreach (var propertyName in metadata.PropertyNames)
            {
                if (metadata.GetPropertyType(propertyName).IsCollectionType)
                {
                    // Collection roles are looked up as "Entity.property", e.g. "Patient.Visits".
                    var collectionMetaData = _sessionFactory.Value.GetCollectionMetadata($"{dtoName}.{propertyName}") as global::NHibernate.Persister.Collection.AbstractCollectionPersister;
                    if (collectionMetaData != null && (collectionMetaData.IsOneToMany || collectionMetaData.IsManyToMany))
                        return true;
                }
            }
            
            return false;
        }
        
        private ISessionFactory ConfigureSessionFactory()
        {
            var configuration = new Configuration().Configure(_configFilePath);
            
            // Decryption runs before the driver and connection string are read, so those values
            // must be readable after unprotecting.
            if (_configurationUnprotector != null)
                configuration = _configurationUnprotector.Unprotect(configuration);

            var isSQLite = configuration.GetProperty("connection.driver_class") == "NHibernate.Driver.SQLite20Driver";
            if (isSQLite)
            {
                var dbConnectionString = configuration.GetProperty("connection.connection_string");
                // Takes only the value of the first key, up to the first ';'. An '=' inside the
                // path yields a value cut short at that '='.
                var uri = dbConnectionString.Split(';')[0].Split('=')[1];
                uri = TrimPath(uri);
                
                if (Path.IsPathRooted(uri) == false)
                {
                    try
                    {
                        // A relative path, its folders included, names the file from the folder of
                        // the configuration file that holds it.
                        uri = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_configFilePath)), uri));
                    }
                    catch (Exception)
                    {
                        // A path that Path rejects makes this method return null, so the Lazy
                        // caches null and every session call then fails on a null factory.
                        return null;
                    }

                    var sqlConnStringBuilder = new SQLiteConnectionStringBuilder();
                    sqlConnStringBuilder.DataSource = uri;
                    dbConnectionString = sqlConnStringBuilder.ConnectionString;
                }

                configuration.SetProperty("connection.connection_string", dbConnectionString);
                // SQLite begins a transaction at the default Serializable level with the database's write lock
                // (BEGIN IMMEDIATE); at ReadCommitted it takes the lock at its first write (BEGIN). A repository call
                // inside another's transaction context (its own session) would otherwise wait on the outer one.
                configuration.SetProperty("connection.isolation", "ReadCommitted");

                // The connection is static, so the first embedded factory built in the process
                // opens it and later instances keep it even if their path differs.
                lock (_poolLock)
                {
                    if (_pooledConnection == null)
                    {
                        // Held open for the process lifetime and never closed here, so the
                        // embedded database is not released between sessions.
                        _pooledConnection = new SQLiteConnection(dbConnectionString);
                        _pooledConnection.Open();
                    }
                }
            }

            FluentConfiguration exposed;
            
            if (isSQLite)
            {
                exposed = Fluently.Configure(configuration).Mappings(m =>
                    AddMappingsOf<Mappings.PatientMapping>(m.FluentMappings)
                        .Conventions.Add(FluentNHibernate.Conventions.Helpers.DefaultLazy.Never(),
                            new Mappings.TimestampTypeConvention())).Mappings(m => m.HbmMappings.AddFromAssemblyOf<Mappings.PatientMapping>());
            }
            else
            {
                exposed = Fluently.Configure(configuration).Mappings(m =>
                    AddMappingsOf<Mappings.PatientMapping>(m.FluentMappings)
                        .Conventions.Add(FluentNHibernate.Conventions.Helpers.DefaultLazy.Never(),
                            new Mappings.TimestampTypeConvention())).Mappings(m => m.HbmMappings.AddFromAssemblyOf<Mappings.PatientMapping>());
            }

            return exposed.ExposeConfiguration(nhConfiguration =>
            {
                nhConfiguration.AppendListeners(global::NHibernate.Event.ListenerType.PostInsert, new [] { new NHibernatePostInsertListener() });
                nhConfiguration.AppendListeners(global::NHibernate.Event.ListenerType.PostUpdate, new[] { new NHibernatePostUpdateListener() });
                nhConfiguration.AppendListeners(global::NHibernate.Event.ListenerType.PostDelete, new[] { new NHibernatePostDeleteListener() });
            }).BuildConfiguration().BuildSessionFactory();
        }

        /// <summary>
        /// Adds the class maps of the mapping's namespace. They stand in one assembly with the WPF client, whose
        /// types cannot be loaded where WPF is missing (Mono), so the loadable types are taken instead of failing.
        /// </summary>
        private static FluentMappingsContainer AddMappingsOf<TMapping>(FluentMappingsContainer mappings)
        {
            Type[] types;
            try
            {
                types = typeof(TMapping).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types;
            }

            foreach (var type in types.Where(t => t != null && t.Namespace == typeof(TMapping).Namespace && !t.IsAbstract
                && typeof(FluentNHibernate.IMappingProvider).IsAssignableFrom(t)))
            {
                mappings.Add(type);
            }
            return mappings;
        }

        private static string TrimPath(string untrimmedPath)
        {
            // Strips single and double quotes from both ends, e.g. "'data.db'" becomes "data.db".
            return untrimmedPath.Trim('\'', '"');
        }
    }
}
