using System;
using Microsoft.Practices.Prism.Modularity;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Modularity.ModuleLogging;

namespace VelnoLin.Tools.Extensions.Modularity
{
    public partial class FenterixModuleInitializer
    {
        private bool _moduleLoggingInitialized;

        /// <summary>
        /// Before the first module, applies the log configurations (log.config) of the modules' folders, which the
        /// bootstrapper registers the <see cref="ModuleLoggerInitializer"/> for. Then makes the configuration file of the module's assembly (its ".dll.config") the module's configuration, read
        /// through <see cref="IFenterixModuleConfiguration.ModuleConfiguration"/>. A module whose assembly is not a
        /// file (no Ref) has none.
        /// </summary>
        private void LoadModuleConfig(ModuleInfo moduleInfo)
        {
            if (!_moduleLoggingInitialized)
            {
                _moduleLoggingInitialized = true;
                _serviceLocator.GetInstance<ModuleLoggerInitializer>().Initialize();
            }

            if (!Uri.TryCreate(moduleInfo.Ref ?? string.Empty, UriKind.Absolute, out var assemblyUri) || !assemblyUri.IsFile)
                return;

            var moduleConfiguration = (IFenterixModuleConfigurationInternal)_fenterixContainer.Resolve<IFenterixModuleConfiguration>();
            // The type name without its assembly, as ModuleConfiguration looks the module up by its type's full name.
            var moduleTypeName = moduleInfo.ModuleType.Split(',')[0].Trim();

            if (!moduleConfiguration.ContainsModuleConfiguration(moduleTypeName))
                moduleConfiguration.InsertModuleConfiguration(moduleTypeName, assemblyUri.LocalPath);
        }
    }
}
