using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Slida.SidexisExecutionLogic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;

namespace Evvovik.Business.Slida
{
    /// <summary>
    /// SLIDA input: the program's own token processing (patients, media, workflow, orders) and the station's SLIDA
    /// mailbox file, processed from start-up on.
    /// </summary>
    [FenterixModule(ModuleName = "Business.Slida")]
    public class SlidaModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<ITokenProcessingLogger, TokenProcessingLogger>();
            container.RegisterSingletonInstance<ITokenProcessingMedia, TokenProcessingMedia>();
            container.RegisterSingletonInstance<ITokenProcessingPatient, TokenProcessingPatient>();
            container.RegisterSingletonInstance<ITokenProcessingWorkflow, TokenProcessingWorkflow>();
            container.RegisterSingletonInstance<ITokenProcessingOrder, TokenProcessingOrder>();
            container.RegisterSingletonInstance<SlidaInbox, SlidaInbox>();
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            container.Resolve<SlidaInbox>().Start(Environment.MachineName);
        }
    }
}
