/*
 * Loads and saves database descriptors by pairing a reader or writer with a protector. Reading
 * passes the file's descriptor through Unprotect, and saving passes it through Protect before
 * writing, so the file holds the protected form. A process-wide instance sits in a lazily built
 * static field, which SetInstance must fill before Instance is read.
 */
using System;
using System.ComponentModel;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class DatabaseDescriptorManager : IDatabaseDescriptorManager
    {
        /// <summary>
        /// Set only by SetInstance; until then it is null, and Instance throws.
        /// </summary>
        private static Lazy<IDatabaseDescriptorManager> _instance;

        private readonly IDatabaseDescriptorProtector _databaseDescriptorProtector;
        private readonly IDatabaseDescriptorReader _databaseDescriptorReader;
        private readonly IDatabaseDescriptorWriter _databaseDescriptorWriter;

        public static IDatabaseDescriptorManager Instance
        {
            get
            {
                // Reading Value runs the factory on first access only. If the factory returns
                // null, Lazy keeps that null, so every later read throws too.
                IDatabaseDescriptorManager instance = _instance?.Value;
                if (instance == null)
                    throw new InvalidOperationException("The current instance is not initialized.");

                return instance;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetInstance(Func<IDatabaseDescriptorManager> descriptorManagerFactory)
        {
            // Replacing the Lazy drops any instance already built. The factory is not called here
            // but on the next read of Instance.
            _instance = new Lazy<IDatabaseDescriptorManager>(descriptorManagerFactory);
        }

        public DatabaseDescriptorManager(
           IHibernateConfigurationLocator configurationLocator,
           IDatabaseDescriptorReader databaseDescriptorReader,
           IDatabaseDescriptorWriter databaseDescriptorWriter,
           IDatabaseDescriptorProtector databaseDescriptorProtector
           )
        {
            if (configurationLocator == null)
                throw new ArgumentNullException("configurationLocator");
            ConfigurationLocator = configurationLocator;

            _databaseDescriptorReader = databaseDescriptorReader ?? throw new ArgumentNullException("databaseDescriptorReader");
            _databaseDescriptorWriter = databaseDescriptorWriter ?? throw new ArgumentNullException("databaseDescriptorWriter");
            _databaseDescriptorProtector = databaseDescriptorProtector ?? throw new ArgumentNullException("databaseDescriptorProtector");
        }

        public IHibernateConfigurationLocator ConfigurationLocator { get; }

        public DatabaseDescriptor GetFromConfig(string filePath)
        {
            // Decrypting after reading mirrors SaveToConfig, which encrypts before writing, so
            // callers always see the plain password.
            return _databaseDescriptorProtector.Unprotect(_databaseDescriptorReader.Read(filePath));
        }

        public void SaveToConfig(DatabaseDescriptor databaseDescriptor, string filePath)
        {
            // The protected copy is what reaches the file; the caller's descriptor keeps its plain
            // password.
            _databaseDescriptorWriter.Write(_databaseDescriptorProtector.Protect(databaseDescriptor), filePath);
        }
    }
}
