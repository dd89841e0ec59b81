/*
 * Loads and starts extension modules one at a time through Prism's IModuleInitializer contract.
 * Each Initialize call loads the module's configuration, creates the module through the service
 * locator, preloads a resource assembly from the module's folder, then passes the module its info
 * and the shared container. A failure in any of these steps is caught, wrapped if needed, logged
 * at high priority and added to an error list that callers read through ModuleErrors. No exception
 * escapes Initialize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using CommonServiceLocator;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Extensions.Modularity
{
    public partial class FenterixModuleInitializer : IModuleInitializer
    {
        private readonly ILoggerFacade _loggerFacade;
        private readonly IServiceLocator _serviceLocator;
        /// <summary>
        /// Gets one entry per failed Initialize call and is never cleared, so errors from earlier
        /// modules stay listed.
        /// </summary>
        private readonly List<ModuleError> _moduleErrors;
        private readonly IFenterixContainer _fenterixContainer;

        public FenterixModuleInitializer(IServiceLocator serviceLocator, ILoggerFacade loggerFacade, IFenterixContainer fenterixContainer)
        {
            Assertion.NotNull(serviceLocator, () => serviceLocator);
            Assertion.NotNull(loggerFacade, () => loggerFacade);
            Assertion.NotNull(fenterixContainer, () => fenterixContainer);

            this._serviceLocator = serviceLocator;
            this._loggerFacade = loggerFacade;
            this._fenterixContainer = fenterixContainer;

            this._moduleErrors = new List<ModuleError>();
        }

        /// <summary>
        /// Returns a read-only view over the live list, so failures added later also appear through
        /// this collection.
        /// </summary>
        public ReadOnlyCollection<ModuleError> ModuleErrors => this._moduleErrors.AsReadOnly();

        public void Initialize(ModuleInfo moduleInfo)
        {
            Assertion.NotNull(moduleInfo, () => moduleInfo);

            // Declared outside the try so the catch can name the assembly of a module that was
            // created before a later step failed. It stays null if creation itself failed, and the
            // error then carries an empty assembly name.
            IFenterixModule module = null;

            try
            {
                _loggerFacade.Log(string.Format(CultureInfo.InvariantCulture, "Trying to load extension module: {0}.", moduleInfo.ModuleName), Category.Debug, Priority.Low);

                using (Performance.Measure("Registering Module: " + moduleInfo.ModuleName))
                {
                    // try loading module configuration
                    LoadModuleConfig(moduleInfo);

                    // try initializing module
                    module = CreateModule(moduleInfo.ModuleType);

                    // The type name is resolved again here; if it yields no type, the resource
                    // preload is skipped rather than failing.
                    if (Type.GetType(moduleInfo.ModuleType)?.Assembly is { } assembly)
                        PreloadResourceAssemblyOfModule(assembly);

                    // The cast assumes every module handed to this initializer was registered as
                    // an FenterixModuleInfo; any other ModuleInfo throws here and is recorded as a
                    // module error.
                    module.Initialize((FenterixModuleInfo)moduleInfo, this._fenterixContainer);
                }

                _loggerFacade.Log($"Successfully initialized module: {moduleInfo.ModuleName}.", Category.Debug, Priority.Low);
            }
            catch (Exception e)
            {
                // The error is recorded instead of rethrown, so Initialize returns normally even
                // when a module fails.
                HandleModuleInitializationError(
                    moduleInfo,
                    module?.GetType().Assembly.FullName,
                    e);
            }
        }

        private void HandleModuleInitializationError(ModuleInfo moduleInfo, string assemblyName, Exception exception)
        {
            var moduleException = exception as FenterixModuleInitializeException;

            // An FenterixModuleInitializeException thrown by a step is kept as is, so its own message
            // is not wrapped twice.
            if (moduleException == null)
            {
                // Wrap the exception in a known exception as it is not already an FenterixModuleInitializeException
                string moduleName = moduleInfo.ModuleName;

                // The two branches differ only in the assembly name, which becomes string.Empty
                // when null or empty.
                moduleException = string.IsNullOrEmpty(assemblyName)
                    ?
                    new FenterixModuleInitializeException(moduleName, string.Empty, exception.Message, exception)
                    :
                    new FenterixModuleInitializeException(moduleName, assemblyName, exception.Message, exception);
            }

            this._loggerFacade.Log(moduleException.ToString(), Category.Exception, Priority.High);

            this._moduleErrors.Add(new ModuleError(moduleException));
        }

        private IFenterixModule CreateModule(string typeName)
        {
            Assertion.NotNullOrEmpty(typeName, () => typeName);

            // Type.GetType returns null instead of throwing when the name cannot be resolved,
            // which the next check turns into a module exception.
            Type moduleType = Type.GetType(typeName);

            if (moduleType is null)
                throw new FenterixModuleInitializeException(string.Format(CultureInfo.CurrentCulture,
                    ExceptionResources.GetTypeFailed, typeName));

            // The locator creates the module so its constructor dependencies are injected; the
            // cast throws if the type does not implement IFenterixModule.
            return (IFenterixModule)this._serviceLocator.GetInstance(moduleType);
        }

        private static void PreloadResourceAssemblyOfModule(Assembly assembly)
        {
            // Only the first file matching *.Resources.dll in the module assembly's directory is
            // loaded, in whatever order GetFiles returns them. With no match, nothing is loaded.
            string? resourceAssembly = Directory.GetFiles(new FileInfo(assembly.Location).Directory!.FullName, "*.Resources.dll")
                                      .FirstOrDefault();

            if (resourceAssembly.IsNotNullOrEmpty())
                Assembly.LoadFrom(resourceAssembly!);
        }
    }
}
