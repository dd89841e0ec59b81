/*
 * Registers the two export workers and the MAPI mail service with the container in the
 * pre-initialization step. After initialization it resolves the workflow and command managers,
 * then creates and registers the keyboard shortcut that jumps to the output phase.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Messaging.Email;
using VelnoLin.Tools.Messaging.Email.Contracts;

namespace Evvovik.Business.Export
{
    [FenterixModule(ModuleName = "Business.Export")]
    public class ExportModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<IRasterImageExportWorker, RasterImageExportWorker>();
            container.Register<IEMailExportWorker, EMailExportWorker>();
            container.Register<IMapiEmailService, MapiEmailService>();
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            var workflowManager = container.Resolve<IWorkflowManager>();
            var commandManager = container.Resolve<IFenterixCommandManager>();
            // The handler is not stored anywhere, so the RegisterShortcuts call here is the only
            // call ever made on it.
            var shortcutsHandler = new ShortcutsHandler(workflowManager, commandManager);
            shortcutsHandler.RegisterShortcuts();
        }
    }
}
