using System;
using System.IO;
using System.Windows;
using VelnoLin;
using VelnoLin.Presentation.Provisioning;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// The client program (Sidexis4.exe), the one the users run: the shell (IShell) with every client module of the
    /// library, in the role that its settings name. Before the shell, the environment guard checks this station with the
    /// provisioning service (and starts the client provisioning wizard when the station needs it); the modules register
    /// their commands, then the command line runs.
    /// </summary>
    public class App : FenterixApplication
    {
        private App(IFenterixBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }

        [STAThread]
        public static void Main(string[] args)
        {
            ClientMappings.ApplyUserLanguage();
            // The modules stand in the library beside the program, which the module catalog probes.
            var library = typeof(FenterixBootstrapper).Assembly.Location;
            var role = ClientMappings.Role;
            var bootstrapper = new FenterixBootstrapper(ClientMappings.GetMappings(role, args), Path.GetDirectoryName(library), Path.GetFileName(library),
                ModuleFilter.CreateAndConfigureBySection(), ClientMappings.GetExecutionContext(role));

            new App(bootstrapper).Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var verification = EnvironmentGuardFactory.Create(new EnvironmentGuardSettings { ApplicationTitle = ApplicationInfo.Product }).VerifyEnvironment();
            if (!verification.IsValid)
            {
                VelnoLin.Tools.Windows.MessageBox.ShowErrorMessage(verification.LocalizedReason, ApplicationInfo.Product);
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }
    }
}
