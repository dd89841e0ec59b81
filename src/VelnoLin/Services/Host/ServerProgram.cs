using System;
using System.IO;
using Evvovik.Sidexis.Business.Common.Contracts.Server;
using Evvovik.Sidexis.Business.Common.Server;
using VelnoLin.Common.Registration;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// The server's start: a new SQLite database gets its schema, the bootstrapper runs in the server role with the
    /// facade stubs of every server execution context and the server-role modules (all in the library), the hosting
    /// serves what their registrars collected until it is disposed, and the server migrations that the stubs registered run.
    /// </summary>
    public sealed class ServerProgram : IDisposable
    {
        private readonly FenterixBootstrapper _bootstrapper;

        public ServerProgram()
        {
            CreateDatabaseIfNew();

            _bootstrapper = CreateBootstrapper();
            _bootstrapper.Run();

            Hosting = new ServerHosting(_bootstrapper.Container);
            _bootstrapper.Configure(Hosting.AppServices);
            Hosting.Start();
            // The server migrations that the API's server stubs registered call the app services served now.
            ((ServerMigrationWorker)_bootstrapper.Container.Resolve<IServerMigrationWorker>()).Run();
        }

        public ServerHosting Hosting { get; }

        /// <summary>
        /// The bootstrapper in the server role, with the program's own configuration and the library's modules.
        /// </summary>
        public static FenterixBootstrapper CreateBootstrapper()
        {
            var configurations = new BootstrapperConfigurationFactory().GetMappings(new ServerRoleRequirement(), new EssentialLayerRequirement());
            configurations.Add(new ServerProgramConfiguration(ModuleExecutionContext.MainEntryPoint, ModuleExecutionContext.EvvovikUiApi,
                ModuleExecutionContext.ServerAction, ModuleExecutionContext.AppServices, ModuleExecutionContext.WorkServiceTask, ModuleExecutionContext.AppServer, ModuleExecutionContext.AxeosServer));
            var library = typeof(FenterixBootstrapper).Assembly.Location;
            return new FenterixBootstrapper(configurations, Path.GetDirectoryName(library), Path.GetFileName(library),
                ModuleFilter.CreateAndConfigureBySection(), ModuleExecutionContext.Server);
        }

        public void Dispose()
        {
            Hosting.Dispose();
            _bootstrapper.Shutdown();
        }

        /// <summary>
        /// The SQLite database management creates a database that hibernate.cfg names and that does not exist yet.
        /// </summary>
        private static void CreateDatabaseIfNew()
        {
            var descriptor = new DatabaseDescriptorReaderWriter().Read(HibernateConfigurationLocator.Instance.GetDefaultConfigFilePath());
            var management = new CompactDatabaseManagement();
            if (descriptor.DatabaseSystem != DatabaseSystemName.SQLite || management.DoesDatabaseExist(descriptor, descriptor.Database, out _))
            {
                return;
            }

            management.CreateDatabase(descriptor, descriptor.Database, out var error);
            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException(error);
            }
        }
    }
}
