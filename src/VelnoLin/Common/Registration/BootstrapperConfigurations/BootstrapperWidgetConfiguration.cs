/*
 * Registers the shell's widget toolbar types: ordering and grouping rules, the toolbar model and
 * view model, the factories for widget categories and visualization info, and the widget catalog.
 * The toolbar and factory types are consumers of the rules and catalog registered alongside them.
 * Two registrations map sequence interfaces to array types, so widget models and view factories
 * can be injected as collections.
 */
using System.Collections.Generic;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public class BootstrapperWidgetConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            // The order arbiter is bound with Register, while the order rule it sits beside is a
            // single instance.
            container.Register<IWidgetToolbarItemOrderArbiter, WidgetToolbarItemOrderArbiter>();
            container.RegisterSingletonInstance<IWidgetOrderRule, WidgetOrderRule>();
            container.Register<IWidgetCategoryGroupRule, WidgetCategoryGroupRule>();

            // The toolbar model and view model are registered as a pair.
            container.Register<IToolbarModel, ToolbarModel>();
            container.Register<IToolbarViewModel, ToolbarViewModel>();

            // The category view model factory and the two visualization info factories are bound
            // to their default implementations.
            container.Register<IWidgetCategoryViewModelFactory, WidgetCategoryViewModelFactory>();

            container.Register<ICommandWidgetVisualizationInfoFactory, CommandWidgetVisualizationInfoFactory>();
            container.Register<IWidgetVisualizationInfoFactory, WidgetVisualizationInfoFactory>();

            // IEnumerable<IWidgetModel> is mapped to the array type, so a constructor taking the
            // sequence receives whatever the container builds for IWidgetModel[]; the view
            // factories work the same way.
            container.Register<IEnumerable<IWidgetModel>, IWidgetModel[]>();
            container.Register<IEnumerable<IWidgetViewFactory>, IWidgetViewFactory[]>();

            // The catalog is a single instance, while its registration helper is bound with
            // Register.
            container.RegisterSingletonInstance<IWidgetCatalog, WidgetCatalog>();
            container.Register<IWidgetCatalogRegistration, WidgetCatalogRegistration>();
        }
    }
}
