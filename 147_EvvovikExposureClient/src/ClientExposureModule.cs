using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Exposure.Client.Viewsets;
using Evvovik.Exposure.Common;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// The client side of the exposure, beside the server's <c>ServerExposureModule</c>: the common viewset services,
    /// the exposure settings page and the viewset template editor in the tools area's exposure section.
    /// </summary>
    [FenterixModule(ModuleName = "Evvovik.Exposure.Client", IncludeInRoles = "Client,Standalone")]
    public class ClientExposureModule : FenterixModuleBase
    {
        public override void OnPreInitialization(QuaraRix container)
        {
            CommonModuleHelper.OnPreInitialize(container);
            container.RegisterSingletonInstance<SettingsAdapter>();
            container.Register<ViewsetEditorAdapter>();
        }

        public override void OnPostInitialization(QuaraRix container)
        {
            CommonModuleHelper.OnPostInitialize(container);
            container.Resolve<SettingsAdapter>().RegisterConfigurationSettings();
            container.Resolve<ViewsetEditorAdapter>().RegisterTemplateEditor();
        }
    }
}
