/*
 * Registers the settings explorer's controller, view and view model with the container during
 * pre-initialization, and points the module at its XAML resource dictionary. The initialization
 * step does nothing.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using System;
using VelnoLin.Tools.Extensions.Container;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.SettingsExplorer.Client
{
    [FenterixModule(ModuleName = "SettingsExplorer")]
    public class SettingsExplorerModule : FenterixModuleBase
    {
        /// <summary>
        /// The pack URI is built once per module instance and handed out unchanged by
        /// ModuleResourceDictionaryUri.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.SettingsExplorerModule;component/Resources/ModuleResourceDictionary.xaml");

        public override Uri ModuleResourceDictionaryUri
        {
            get { return _moduleResourceUri; }
        }
        
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<ISettingsExplorerController, SettingsExplorerController>();
            container.Register<SettingsExplorerView>();
            container.Register<SettingsExplorerViewModel>();
            // The controller is resolved right away, so it is obtained during pre-initialization
            // rather than on first request.
            container.Resolve<SettingsExplorerController>();
        }

        public override void OnInitialization(IFenterixContainer container)
        {
        }
    }
}
