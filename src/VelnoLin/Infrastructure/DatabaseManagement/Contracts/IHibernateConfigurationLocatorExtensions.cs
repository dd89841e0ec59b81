/*
 * Extension methods that resolve the full path of one of two fixed config files by passing a file
 * name and the optional base directory to the locator's GetConfigFilePath. A null locator throws
 * ArgumentNullException before any lookup, and a null baseDirectory is passed on unchanged.
 */
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class IHibernateConfigurationLocatorExtensions
    {
        /// <summary>
        /// The admin and default configs differ only in file name; both are looked up under the
        /// same baseDirectory.
        /// </summary>
        public static string GetAdminConfigFilePath(this IHibernateConfigurationLocator configurationLocator, string baseDirectory = null)
        {
            if (configurationLocator == null)
            {
                throw new ArgumentNullException(nameof(configurationLocator));
            }

            return configurationLocator.GetConfigFilePath(
                configurationFileName: "hibernateS4Adm.cfg",
                baseDirectory: baseDirectory);
        }

        public static string GetDefaultConfigFilePath(this IHibernateConfigurationLocator configurationLocator, string baseDirectory = null)
        {
            if (configurationLocator == null)
            {
                throw new ArgumentNullException(nameof(configurationLocator));
            }

            // GetFromDefaultConfig and SaveToDefaultConfig get their file path through this
            // method, so this name decides which file they read and write.
            return configurationLocator.GetConfigFilePath(
                configurationFileName: "hibernate.cfg",
                baseDirectory: baseDirectory);
        }
    }
}
