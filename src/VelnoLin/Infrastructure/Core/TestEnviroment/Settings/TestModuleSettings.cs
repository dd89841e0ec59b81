using System;
using System.Configuration;
using System.IO;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
    /// <summary>
    /// Contains the module meta-data.
    /// </summary>
    internal class TestModuleSettings
    {
        /// <summary>
        /// The factory.
        /// </summary>
        private static readonly Lazy<TestModuleSettings> LazyCreator = new Lazy<TestModuleSettings>(Create);

        /// <summary>
        /// Both values are set once in the constructor and have private setters, so they never
        /// change after the single lazy instance exists.
        /// </summary>
        private string _moduleName;
        private string _logFolder;

        /// <summary>
        /// Prevents a default instance of the <see cref="TestModuleSettings"/> class from being created.
        /// </summary>
        private TestModuleSettings()
        {
            // resole module name.
            this.ModuleName = TestConfigurationManager.TestEnvironmentSection.TestModule.Name;
            // A blank module name is rejected because it would otherwise make the log folder
            // resolve to the shared TestModules parent folder.
            if (String.IsNullOrWhiteSpace(this.ModuleName))
            {
                throw new ConfigurationErrorsException("Configuration value 'name' is not set.");
            }

            // resolve subfolder location.
            this.LogFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Evvovik",
                "TestModules",
                this.ModuleName);

            // directory modification.
            string message = null;
            // The folder helper reports failure through the message instead of throwing;
            // ThrowOnError must follow directly so a failed creation still aborts construction.
            FolderHandler.CreateFolder(this.LogFolder, out message);
            message.ThrowOnError();
        }

        /// <summary>
        /// Gets the current <see cref="TestModuleSettings"/> instance.
        /// </summary>
        public static TestModuleSettings Current
        {
            get
            {
                // Lazy defaults to thread-safe execution, so the constructor, including folder
                // creation, runs once even when tests start in parallel; if it throws, Lazy caches
                // that exception and rethrows it on every later access.
                return LazyCreator.Value;
            }
        }

        /// <summary>
        /// Creates the <see cref="TestModuleSettings"/> instance.
        /// </summary>
        /// <returns>The created instance.</returns>
        private static TestModuleSettings Create()
        {
            return new TestModuleSettings();
        }

        /// <summary>
        /// Gets the module name.
        /// </summary>
        /// <value>The module name.</value>
        public string ModuleName
        {
            get
            {
                return this._moduleName;
            }

            private set
            {
                this._moduleName = value;
            }
        }

        /// <summary>
        /// Gets log folder.
        /// </summary>
        /// <value>The log folder.</value>
        public string LogFolder
        {
            get
            {
                return this._logFolder;
            }

            private set
            {
                this._logFolder = value;
            }
        }
    }
}
