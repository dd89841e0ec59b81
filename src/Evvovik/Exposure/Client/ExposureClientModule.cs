using System;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Exposure.Client.Viewsets;
using Evvovik.Exposure.Common;
using Evvovik.Exposure.Server.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// The exposure's client side: its settings section (created before any module's initialization asks for it), the
    /// common viewset services with the viewset renderer's viewbox strategy (the server's, over the media manager and
    /// the software renderer, which the client has too), the viewset settings page, the viewset template editor in the
    /// tools area's exposure section, and the screens for the workflow steps that show them: one context for the device
    /// selection, the indication (acquisition view), the FMX continue-or-retake steps and plan-and-treat.
    /// </summary>
    [FenterixModule(ModuleName = "Evvovik.Exposure.Client")]
    public class ExposureClientModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Fluent(c => c.RegisterType<ExposureWorkflowStepContext>()
                .SetRole<IDeviceSelectionWorkflowStepContext>()
                .SetRole<IIndicationWorkflowStepContext>()
                .SetRole<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext>()
                .SetRole<IFmxContinueOrRetakeAcquisitionWorkflowStepContext>()
                .SetRole<IPlanAndTreatWorkflowStepContext>()
                .Singleton());
            container.Resolve<ISettingsManager>().CreateSection(SectionConstants.ExposureWorkSpace,
                Evvovik.Exposure.Resources.Properties.Resources.ExposureSettingsSectionName, Evvovik.Exposure.Resources.Properties.Resources.ExposureSettingsSectionTitle,
                new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconSettings.png"), 3);
            CommonModuleHelper.OnPreInitialize(container);
            container.Register<IViewboxRenderStrategy, ServerViewboxRenderStrategy>();
            container.RegisterSingletonInstance<SettingsAdapter>();
            container.Register<ViewsetEditorAdapter>();
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            CommonModuleHelper.OnPostInitialize(container);
            container.Resolve<SettingsAdapter>().RegisterConfigurationSettings();
            container.Resolve<ViewsetEditorAdapter>().RegisterTemplateEditor();
        }
    }
}
