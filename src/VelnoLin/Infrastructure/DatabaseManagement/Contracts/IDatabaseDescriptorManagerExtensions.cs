/*
 * Adds shortcuts that read or write a DatabaseDescriptor in the admin or default configuration
 * file. Each one rejects a null manager and asks the manager's ConfigurationLocator for the file
 * path, passing baseDirectory through unchanged. It then calls GetFromConfig or SaveToConfig with
 * that path.
 */
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class IDatabaseDescriptorManagerExtensions
    {
        /// <summary>
        /// A null baseDirectory is passed on as null; resolving it is left to the locator.
        /// </summary>
        public static DatabaseDescriptor GetFromAdminConfig(this IDatabaseDescriptorManager databaseDescriptorManager, string baseDirectory = null)
        {
            // Checked explicitly because an extension method can be called on a null reference
            // without an immediate NullReferenceException.
            if (databaseDescriptorManager == null)
            {
                throw new ArgumentNullException(nameof(databaseDescriptorManager));
            }

            return databaseDescriptorManager.GetFromConfig(
                filePath: databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(baseDirectory));
        }

        public static DatabaseDescriptor GetFromDefaultConfig(this IDatabaseDescriptorManager databaseDescriptorManager, string baseDirectory = null)
        {
            if (databaseDescriptorManager == null)
            {
                throw new ArgumentNullException(nameof(databaseDescriptorManager));
            }

            return databaseDescriptorManager.GetFromConfig(
                filePath: databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(baseDirectory));
        }

        /// <summary>
        /// databaseDescriptor is not checked here; it goes to SaveToConfig as given.
        /// </summary>
        public static void SaveToAdminConfig(this IDatabaseDescriptorManager databaseDescriptorManager, DatabaseDescriptor databaseDescriptor, string baseDirectory = null)
        {
            if (databaseDescriptorManager == null)
            {
                throw new ArgumentNullException(nameof(databaseDescriptorManager));
            }

            databaseDescriptorManager.SaveToConfig(
                databaseDescriptor: databaseDescriptor,
                filePath: databaseDescriptorManager.ConfigurationLocator.GetAdminConfigFilePath(baseDirectory));
        }

        public static void SaveToDefaultConfig(this IDatabaseDescriptorManager databaseDescriptorManager, DatabaseDescriptor databaseDescriptor, string baseDirectory = null)
        {
            if (databaseDescriptorManager == null)
            {
                throw new ArgumentNullException(nameof(databaseDescriptorManager));
            }

            databaseDescriptorManager.SaveToConfig(
                databaseDescriptor: databaseDescriptor,
                filePath: databaseDescriptorManager.ConfigurationLocator.GetDefaultConfigFilePath(baseDirectory));
        }
    }
}
