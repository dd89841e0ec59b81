using System;
using System.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Sample <see cref="IHibernateConfigurationLocator"/> implementation.
    /// </summary>
    /// <remarks>
    /// This sample implementation is an lazy singleton, thread-safe, runtime independent implementation of the <see cref="IHibernateConfigurationLocator"/> interface.
    /// Note, if you need some custom <see cref="IHibernateConfigurationLocator"/> interface implementation you should create your own implementation,
    /// but if looking to simple base directory based config locator, this one should be fine solution.
    /// </remarks>
    public class HibernateConfigurationLocator : IHibernateConfigurationLocator
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe initialization, so only one instance is ever
        /// created even under concurrent first access.
        /// </summary>
        private static readonly Lazy<IHibernateConfigurationLocator> _instance = new Lazy<IHibernateConfigurationLocator>(() => new HibernateConfigurationLocator());

        /// <summary>
        /// The private constructor forces all callers through Instance.
        /// </summary>
        private HibernateConfigurationLocator()
        {

        }

        /// <summary>
        /// Returns the hibernate configuration file path.
        /// </summary>
        /// <param name="configurationFileName">The hibernate configuration file name.</param>
        /// <param name="baseDirectory">The base directory path.</param>
        /// <returns>The physical hibernate configuration file path.</returns>
        public string GetConfigFilePath(string configurationFileName, string baseDirectory = null)
        {
            // A null, empty or whitespace-only base directory falls back to the application base
            // directory.
            if (string.IsNullOrWhiteSpace(baseDirectory))
            {
                baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }

            // If configurationFileName is rooted, Path.Combine returns it unchanged and the base
            // directory is ignored.
            return Path.Combine(baseDirectory, configurationFileName);
        }

        /// <summary>
        /// Returns the thread safe instance.
        /// </summary>
        public static IHibernateConfigurationLocator Instance
        {
            get { return _instance.Value; }
        }
    }
}
