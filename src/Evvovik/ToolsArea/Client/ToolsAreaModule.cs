/*
 * Plugs the tools area into the module system. Registration happens during pre-initialization, and
 * the controller is resolved later, during initialization. Resolving it there runs its
 * constructor, and that constructor creates and registers the tools area command.
 * Pre-initialization also registers the built-in exposure section through the
 * `IToolsAreaRegistrar` from the container. The module points to its own resource dictionary,
 * which holds its XAML resources.
 */
using System;
using VelnoLin.Shell.Contracts.ToolsArea;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Sidexis.ToolsArea.Resources.Properties;

namespace Evvovik.ToolsArea.Client {
    [FenterixModule(ModuleName = "ToolsArea")]
    // ReSharper disable once UnusedMember.Global
    public class ToolsAreaModule : FenterixModuleBase {
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.ToolsAreaModule;component/Resources/ModuleResourceDictionary.xaml");

        public override Uri ModuleResourceDictionaryUri
        {
            get { return _moduleResourceUri; }
        }

        public override void OnPreInitialization(IFenterixContainer container) {
            // The controller is registered under the interface here and under its concrete type
            // below; `OnInitialization` resolves the concrete type.
            container.RegisterSingletonInstance<IToolsAreaController, ToolsAreaController>();
            RegisterSystemDefaultTools(container);
            container.RegisterSingletonInstance<ToolsAreaController>();
        }

        private static void RegisterSystemDefaultTools(IFenterixContainer container)
        {
            var toolsAreaRepository = container.Resolve<IToolsAreaRegistrar>();
            // The section is keyed by `SystemToolsSections.ExposureToolsSectionKey`, so tools
            // registered with that section key are grouped under it.
            toolsAreaRepository.RegisterSection(new ToolSectionInfo(SystemToolsSections.ExposureToolsSectionKey, Resources.ToolSection_Exposure));
        }

        public override void OnInitialization(IFenterixContainer container) {
            // The resolved instance is not kept; the resolve is done only for the side effect of
            // its constructor.
            container.Resolve<ToolsAreaController>(); //Delegates are created in the Constructor
        }
    }
}
