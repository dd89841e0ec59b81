/*
 * Console entry point that builds a container through the bootstrapper, then resolves the
 * migration and runs it with the command-line arguments. Run first installs a handler that logs
 * exceptions escaping to the application domain. It then creates a module filter from
 * configuration and passes it, together with the migration's container configuration, to the
 * bootstrapper. The bootstrapper is run, and only after that is IConfigMigration resolved from its
 * container. Any exception in this sequence is logged and rethrown, so the process still ends on
 * it.
 */
using ConfigMigration.Bootstrapper;

using VelnoLin;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;

using System;

namespace ConfigMigration
{
    public class Program
    {
        public static void Main( string[] args )
        {
            ExternalAssemblyResolver.Access("SOUP");

            Program program = new Program();
            program.Run(args);
        }

        private void Run( string[] args )
        {
            var logger = LoggerService.GetInstance().GetLogger(GetType());

            logger.Info("Preparing...");

            // The handler only logs and does not stop the process from terminating; a thrown
            // object that is not an Exception is logged through its string form.
            AppDomain.CurrentDomain.UnhandledException += ( s, e ) =>
                                                          {
                                                              var ex = e.ExceptionObject;
                                                              var exception = ex as Exception;
                                                              if( null != exception )
                                                              {
                                                                  logger.Error("AppDomain unhandled exception caught.", exception);
                                                              }
                                                              else
                                                              {
                                                                  logger.Error("AppDomain unhandled exception caught: " + ex);
                                                              }
                                                          };

            try
            {
                var configMigrationModuleFilter = ModuleFilter.CreateAndConfigureBySection();

                

                var configMigrationBootstrapper = new FenterixBootstrapper(   BootstrapperConfigMigrationFactory.GetConfiguration(),
                                                                        "DISABLED",
                                                                        "DISABLED",
                                                                        configMigrationModuleFilter,
                                                                        default(ModuleExecutionContext));

                configMigrationBootstrapper.Run();
                // The migration is resolved only after the bootstrapper run, from the
                // bootstrapper's own container.
                var configMigration = configMigrationBootstrapper.Container.Resolve<Contracts.IConfigMigration>();
                configMigration.Run(args);
                
            }
            catch( Exception e )
            {
                logger.Error("Unhandled exception caught while executing workflow. Shutting down...", e);
                // A bare throw keeps the original stack trace, and the exception then escapes
                // Main, so the handler above logs it a second time.
                throw;
            }
        }


    }
}
