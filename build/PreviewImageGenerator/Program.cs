/*
 * Starts a WPF Application with no window, uses its Startup event to run a one-shot job, then
 * shuts down. Run logs unhandled exceptions from the dispatcher and the AppDomain, validates the
 * REST role, and builds bootstrapper configurations for that role plus
 * BootstrapperAdditionalConfiguration. It then excludes a fixed set of modules, runs the
 * bootstrapper and starts the container-built Workflow. Any failure during preparation or the
 * workflow is logged rather than rethrown, and a bootstrapper shutdown is attempted in a finally
 * block whenever one was created.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using VelnoLin;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts.FenterixRestRole;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;

namespace PreviewImageGenerator
{

    class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Force assembly resolving before we use anything...
            ExternalAssemblyResolver.Access("SOUP");
            // All work happens inside the constructor, which blocks in app.Run until the job
            // finishes; the instance itself is not used afterwards.
            var app = new Program();
        }

        Program()
        {
            // OnExplicitShutdown keeps the application alive until the Shutdown call below,
            // whatever windows are opened or closed while the job runs.
            var app = new Application
            {
                ShutdownMode = ShutdownMode.OnExplicitShutdown
            };
            app.Startup += delegate
            {
                // Run executes synchronously on the dispatcher thread inside Startup, so Shutdown
                // is reached only after the workflow has returned or its exception was caught.
                Run(app);
                app.Shutdown();
            };
            app.Run();
        }

        void Run(Application app)
        {
            var logger = LoggerService.GetInstance().GetLogger("PreviewImageGenerator");

            logger.Info("Preparing...");

            // Shared by both handlers; a payload that is not an Exception, which
            // AppDomain.UnhandledException can deliver, is logged through its string form.
            Action<object> handleUnhandledException = exceptionObject =>
            {
                var ex = exceptionObject as Exception;
                if (ex != null)
                {
                    logger.Error("AppDomain unhandled exception caught.", ex);
                }
                else
                {
                    logger.Error("AppDomain unhandled exception caught: " + exceptionObject);
                }
            };
            app.DispatcherUnhandledException +=
                (s, e) => handleUnhandledException(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                handleUnhandledException(e.ExceptionObject);

            FenterixBootstrapper bootstrapper = null;
            try
            {
                // Any role other than Server or Client throws here; the catch below logs it and no
                // bootstrapper is created.
                if (RestRoleProvider.Role != FenterixRestRoles.Server && RestRoleProvider.Role != FenterixRestRoles.Client)
                {
                    throw new Exception("Wrong rest role: " + RestRoleProvider.Role);
                }
                var restrole =
                    RestRoleProvider.Role == FenterixRestRoles.Server
                        ? VelnoLin.Common.Registration.RestRole.Standalone
                        : VelnoLin.Common.Registration.RestRole.ClientServer;
                var executionContext =
                    RestRoleProvider.Role == FenterixRestRoles.Server
                        ? ModuleExecutionContext.ClientOnly
                        : ModuleExecutionContext.ServerOnly;
                var bootstrapperConfigurations =
                    new VelnoLin.Common.Registration.BootstrapperConfigurationFactory()
                        .GetMappings(new VelnoLin.Common.Registration.ClientRoleRequirement(restrole),
                            new VelnoLin.Common.Registration.PresentationAndRenderingLayerRequirement());

                // Appended after the factory's mappings so this tool's registrations and region
                // adapter mappings are added to the standard set.
                bootstrapperConfigurations.Add(new BootstrapperAdditionalConfiguration());

                var filter = ModuleFilter.CreateAndConfigureBySection();
                filter.ExcludeModules(new[] {"Business.DirectDentalHost",
                    "Business.XGSettingsManager",
                    "Presentation.XGSettingsManager",
                    "Evvovik.Api.Planning.V3",
                    "Evvovik.Api.AppServices.V2.Internal",
                    "Evvovik.Api.Common.Internal",
                    "Evvovik.Api.Common.V1.Internal",
                    "Evvovik.Api.Common.V2.Internal"
                });

                bootstrapper = new FenterixBootstrapper(bootstrapperConfigurations, "DISABLED", "DISABLED", filter,
                    executionContext);
                bootstrapper.Run();

                bootstrapper.Container
                    .Resolve<Workflow>()
                    .Start();
            }
            catch (Exception ex)
            {
                logger.Error("Unhandled exception caught while preparing / executing workflow. Shutting down...",
                    ex);
            }
            finally
            {
                try
                {
                    // Null when a failure happened before construction; a failing shutdown is
                    // logged separately so it cannot escape the finally block.
                    bootstrapper?.Shutdown();
                }
                catch (Exception _ex)
                {
                    logger.Error("Unhandled exception caught while disposing the bootstrapper.", _ex);
                }
            }
        }
    }

}
