/*
 * Loads file server settings from the test environment configuration once, when the type is first
 * used, and serves them by key. The static constructor walks every configured file server element,
 * derives its key, validates the element through Create and stores the result in a shared
 * dictionary; Get then only looks entries up. Because loading runs in the type initializer, a
 * blank rootFolder or share or a duplicate key surfaces as a TypeInitializationException on first
 * access rather than inside Get.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;
using ConfigurationManager = VelnoLin.Infrastructure.Core.TestEnviroment.Configuration.TestConfigurationManager;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
    internal class FileServerSettings
    {
        /// <summary>
        /// Filled only by the static constructor; nothing in this class writes to it afterwards.
        /// </summary>
        private static Dictionary<FileServerSettingsKey, FileServerSettings> _repository;

        #region Constructor

        private FileServerSettings()
        {
        }

        static FileServerSettings()
        {
            _repository = new Dictionary<FileServerSettingsKey, FileServerSettings>();

            var section = ConfigurationManager.TestEnvironmentSection;
            foreach (FileServerElement element in section.FileServers)
            {
                var key = FileServerSettingsKey.Create(element);
                // Dictionary.Add throws when two elements produce equal keys, so duplicate file
                // server entries abort loading.
                _repository.Add(key, Create(key, element));
            }
        }


        /// <summary>
        /// Both parameters are typed object and cast back after the null checks, so any other
        /// runtime type fails with InvalidCastException.
        /// </summary>
        private static FileServerSettings Create(object key, object element)
        {
            Assertion.NotNull(key, () => key);
            Assertion.NotNull(element, () => element);

            FileServerSettingsKey settingsKey = (FileServerSettingsKey) key;

            FileServerSettings fileServerSettings = new FileServerSettings
            {
                SettingsKey = settingsKey
            };

            var config = (FileServerElement) element;

            // rootFolder is checked before share, so when both are blank the error names
            // rootFolder.
            if (string.IsNullOrWhiteSpace(config.RootFolder))
            {
                throw new ConfigurationErrorsException("Configuration value 'rootFolder' is not set.");
            }

            fileServerSettings.RootFolder = config.RootFolder;

            if (string.IsNullOrWhiteSpace(config.Share))
            {
                throw new ConfigurationErrorsException("Configuration value 'share' is not set.");
            }

            fileServerSettings.Share = config.Share;


            return fileServerSettings;
        }

        #endregion

        #region Settings

        public FileServerSettingsKey SettingsKey { get; private set; }

        public string RootFolder { get; private set; }

        public string Share { get; private set; }

        #endregion


        public static FileServerSettings Get(FileServerSettingsKey key)
        {
            key.Assert();

            // Only keys derived from configuration at load time are present; any other key throws
            // here.
            if (!_repository.TryGetValue(key, out FileServerSettings result))
            {
                throw new IndexOutOfRangeException($"Unable to find file server settings. {key.ToLogMessage()}");
            }

            return result;
        }
    }
}
