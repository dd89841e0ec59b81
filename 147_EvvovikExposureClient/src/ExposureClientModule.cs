using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// The exposure's screens for the workflow steps that show them: one context for the device selection, the
    /// indication (acquisition view), the FMX continue-or-retake steps and plan-and-treat.
    /// </summary>
    [FenterixModule(ModuleName = "Evvovik.Exposure.Client")]
    public class ExposureClientModule : FenterixModuleBase
    {
        public override void OnPreInitialization(QuaraRix container)
        {
            container.Fluent(c => c.RegisterType<ExposureWorkflowStepContext>()
                .SetRole<IDeviceSelectionWorkflowStepContext>()
                .SetRole<IIndicationWorkflowStepContext>()
                .SetRole<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext>()
                .SetRole<IFmxContinueOrRetakeAcquisitionWorkflowStepContext>()
                .SetRole<IPlanAndTreatWorkflowStepContext>()
                .Singleton());
        }
    }
}
