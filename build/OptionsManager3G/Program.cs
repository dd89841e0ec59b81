using System;
using System.Reflection;
using System.IO;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin;
using VelnoLin.Common;

using SIDEXISNG.BootstrapperConfiguration;
using SIDEXISNG.OptMan;



namespace SIDEXISNG
{
    /// <summary>
    /// Entry type of the options manager process. The static constructor sets up assembly
    /// resolving, the static logger and the last-chance exception log before Main runs.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Constant containing the path of module catalog.
        /// </summary>
        private const string MODULE_CATALOG_PATH = "Modules";

        /// <summary>
        /// Constant containing the module name filter.
        /// </summary>
        private const string MODULE_NAME_FILTER = "Evvovik.Data.ProvidersModule.dll";


        /// <summary>
        /// The logger for this class
        /// </summary>
        private static readonly ILogger _logger;

        /// <summary>
        /// Static constructor of class Program.
        /// </summary>
        static Program()
        {
            // Sets the ExternalAssemblyResolver
            ExternalAssemblyResolver.Access();
            _logger = LoggerService.GetInstance().GetLogger(typeof(Program));
            // The handler only writes to the log. It does not keep the process from terminating
            // after an unhandled exception.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                                                              {
                                                                  // ExceptionObject is not always an Exception because
                                                                  // non-CLS exceptions can be thrown, so those are
                                                                  // logged through their string form.
                                                                  var exception = e.ExceptionObject as Exception;
                                                                  if (exception != null)
                                                                  {
                                                                      _logger.Error("Unhandled exception caught.", exception);
                                                                  }
                                                                  else
                                                                  {
                                                                      _logger.Error(string.Format("Unhandled exception caught. {0}", e.ExceptionObject));
                                                                  }
                                                              };
        }

        /// <summary>
        /// Main entry of "OptionsManager3G.exe".
        /// </summary>
        /// <param name="args">Collection of parameters.</param>
        public static void Main(string[] args)
        {
            // Every exception from Run is logged and swallowed here, so the process ends normally
            // and the termination banner is always written.
            try
            {
                _logger.Info(@"
***********************************************************
****  Options manager is starting up...
***********************************************************");
                var program = new Program();
                program.Run();
            }
            catch (Exception exception)
            {
                _logger.Error("Exception in main method.", exception);
            }
            finally
            {
                _logger.Info(@"
***********************************************************
****  Options manager is terminating...
***********************************************************");
            }
        }

        /// <summary>
        /// The run method for this instance
        /// </summary>
        public void Run()
        {
            // IMPORTANT: Re-set current directory for preventing rundll.exe from applying wrong paths for the config file. 
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // Create and run bootstrapper.
            var bootstrapper = new FenterixBootstrapper(
                BootstrapperOptionsManagerConfigurationFactory.GetConfiguration(),
                MODULE_CATALOG_PATH,
                MODULE_NAME_FILTER,
                ModuleFilter.CreateAndConfigureBySection(),
                ModuleExecutionContext.NonVisual);

            // The container is only usable after Run, so all Resolve calls below must stay after
            // this line.
            bootstrapper.Run();

            // This logger comes from the bootstrapped container, not from the static logger set in
            // the constructor.
            var loggerService = bootstrapper.Container.Resolve<ILoggerService>();
            var logger = loggerService.GetLogger(typeof(Program));
            // A failure here only logs a warning and never keeps the COM server from starting.
            LogMediaSharePath(bootstrapper, logger);


            // The static Instance is assigned before Run is called, so code going through Instance
            // finds the container-built server.
            var comServerStub = bootstrapper.Container.Resolve<OutProcComServer>();
            OutProcComServer.Instance = comServerStub;
            OutProcComServer.Instance.Run();
        }

        /// <summary>
        /// Logs the path of the media share.
        /// </summary>
        /// <param name="bootstrapper">The bootstrapper holding the container.</param>
        /// <param name="logger">The logger to write to.</param>
        private static void LogMediaSharePath(IFenterixBootstrapper bootstrapper, ILogger logger)
        {
            try
            {
                var mediaShareResolver = bootstrapper.Container.Resolve<MediaShareResolver>();
                logger.Info(string.Format("Media share path = '{0}'.", mediaShareResolver.GetMediaShare().UncPath));
            }
            catch
            {
                // Only this warning is written; the caught exception itself is not logged.
                logger.Warn("Couldn't resolve media share path!");
            }
        }
    }
}
