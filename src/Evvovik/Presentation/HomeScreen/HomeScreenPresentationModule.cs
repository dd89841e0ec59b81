/*
 * Registers the home screen's views and view models with the given container and gives the module
 * framework the location of the module's XAML resource dictionary. OnPreInitialization pairs each
 * of four contract interfaces with its concrete class.
 */
using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>Concrete <see cref="IFenterixModule"/> class for <c>HomeScreenPresentationModule</c>.</summary>
    [FenterixModule(ModuleName = "Presentation.HomeScreen")]
    public class HomeScreenPresentationModule : FenterixModuleBase
    {
        #region Fields

        /// <summary>
        /// WPF pack URI naming a resource dictionary compiled into another assembly. It is built
        /// once per module instance and returned as-is by ModuleResourceDictionaryUri.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri(@"pack://application:,,,/Evvovik.Presentation.HomeScreenModule;component/Resources/ModuleResourceDictionary.xaml", UriKind.Absolute);

        #endregion

        #region [Implementation of IFenterixModule]

        /// <inheritdoc />
        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        /// <inheritdoc />
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // Each view and its view model are registered as separate pairs, so either can be
            // resolved on its own by its Contracts interface.
            container.Register<Contracts.IHomeScreenView, HomeScreenView>();
            container.Register<Contracts.IHomeScreenViewModel, HomeScreenViewModel>();
            container.Register<Contracts.IReminderConfigurationView, ReminderConfigurationView>();
            container.Register<Contracts.IReminderConfigurationViewModel, ReminderConfigurationViewModel>();
        }

        #endregion
    }
}
