using System;
using System.Configuration;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration {
    /// <summary>
    /// Provides the test environment configuration, merged from the module and the global configuration files.
    /// </summary>
    internal abstract class TestConfigurationManager {
        /// <summary>
        /// Creates the <see cref="TestEnvironmentSection" /> once, on first access.
        /// </summary>
        private static readonly Lazy<TestEnvironmentSection> LazyCreator =
            new Lazy<TestEnvironmentSection>(CreateTestEnvironmentSection, true);

        /// <summary>
        /// Gets the merged <see cref="TestEnvironmentSection" />.
        /// </summary>
        public static TestEnvironmentSection TestEnvironmentSection => LazyCreator.Value;

        /// <summary>
        /// Creates a <see cref="TestEnvironmentSection" /> instance from the configuration extracted from the module
        /// configuration file.
        /// </summary>
        /// <returns>A <see cref="TestEnvironmentSection" /> object.</returns>
        private static TestEnvironmentSection CreateTestEnvironmentSection() {
            // Load configurations (global and module-specific):
            var globalConfiguration = LoadGlobalConfiguration("TestEnvironment.config");

            // Create the global section for the test environment:
            var globalSection = RetrieveSection<TestEnvironmentSection>(globalConfiguration, "testEnvironment");

            // Load failures of either file surface as ConfigurationErrorsException from the helper
            // methods, so a failure in the global file stops this before the module file is
            // opened.
            var moduleConfiguration = LoadModuleConfiguration();

            // Create the module-specific section for the test environment:
            var moduleSection = RetrieveSection<TestEnvironmentSection>(moduleConfiguration, "testEnvironment");

            /* NOTE:
             * There may be database servers defined in the global configuration file that are not defined in the module configuration file.
             * These database servers are added as database elements to the module test environment section.
             */
            foreach (var databaseServer in globalSection.DatabaseServers.Where(databaseServer =>
                         !moduleSection.ContainsDatabaseServer(databaseServer))) {
                // Only servers the module lacks are added, so a module definition always wins over
                // a global one for the same server.
                moduleSection.DatabaseServers.Add(databaseServer);
            }

            /* NOTE:
             * There may be file servers defined in the global configuration file that are not defined in the module configuration file.
             * These file servers are added as file server elements to the module test environment section.
             */
            foreach (var fileServer in globalSection.FileServers.Where(fileServer => !moduleSection.ContainsFileServer(fileServer))) {
                // Same rule as for database servers: module entries are kept and global ones only
                // fill gaps.
                moduleSection.FileServers.Add(fileServer);
            }
            // The merged module section is the cached result; with the thread-safe Lazy, an
            // exception here is cached too and rethrown on every later access.
            return moduleSection;
        }

        /// <summary>
        /// Loads the configuration from the specified global configuration file.
        /// </summary>
        /// <param name="globalConfigFile">The name of the global configuration file.</param>
        /// <returns>The global configuration.</returns>
        private static System.Configuration.Configuration LoadGlobalConfiguration(object globalConfigFile) {
            // The parameter is typed as object, so passing anything but a string fails here,
            // outside the try block, with an InvalidCastException.
            var globalConfigFile1 = (string)globalConfigFile;
            // Every failure inside, including a failed assertion, is rethrown as
            // ConfigurationErrorsException naming the file.
            try {
                // Load the configuration from the global config file:
                VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrWhiteSpace(globalConfigFile1,
                    () => globalConfigFile1);
                // The global file is opened as if it were the machine configuration, so a bare
                // file name is resolved against the current directory.
                return ConfigurationManager.OpenMappedMachineConfiguration(new ConfigurationFileMap { MachineConfigFilename = globalConfigFile1 });
            }
            catch (Exception exception) {
                // The original exception is kept as the inner exception for diagnosis.
                throw new ConfigurationErrorsException($"Unable to load global configuration from file '{globalConfigFile1}'.",
                    exception);
            }
        }

        /// <summary>
        /// Loads the configuration associated with the client 
        /// </summary>
        /// <returns>The module configuration.</returns>
        private static System.Configuration.Configuration LoadModuleConfiguration() {
            // This is the configuration of the running executable, so under a test host it is the
            // host's configuration rather than the test assembly's.
            try {
                // Load the configuration from the module config file (or app config file for Windows Forms apps):
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            catch (Exception exception) {
                // Wrapped so callers handle a single exception type.
                throw new ConfigurationErrorsException("Unable to load module configuration.", exception);
            }
        }

        /// <summary>
        /// Retrieves the configuration section associated with the specified configuration (module or global) with the
        /// specified name and of the specified type.
        /// </summary>
        /// <param name="configuration">The configuration file from where the configuration data is to be extracted.</param>
        /// <param name="sectionName">The name of the section.</param>
        /// <typeparam name="T">The type of the config section.</typeparam>
        /// <returns>The configuration of the specified type instance.</returns>
        private static T RetrieveSection<T>(object configuration, object sectionName)
            where T : ConfigurationSection {
            // These casts run before the try, so a wrong argument type escapes as
            // InvalidCastException instead of the wrapped error.
            var configuration1 = (System.Configuration.Configuration)configuration;
            var sectionName1 = (string)sectionName;
            try {
                // Validation happens inside the try, so a null configuration is reported through
                // the wrapped error, where the message prints "null".
                Assertion.NotNull(configuration1, () => configuration1);
                Assertion.NotNullOrWhiteSpace(sectionName1, () => sectionName1);

                // GetSection returns null for an unknown section name, and the cast lets null
                // through, so a missing section shows up later as a NullReferenceException.
                return (T)configuration1.GetSection(sectionName1);
            }
            catch (Exception exception) {
                // A section whose type differs from T fails on the cast and is reported here along
                // with the section and file names.
                throw new ConfigurationErrorsException(
                    $"Unable to retrieve section '{sectionName1}' from configuration file '{configuration1?.FilePath ?? "null"}'.",
                    exception);
            }
        }
    }
}
