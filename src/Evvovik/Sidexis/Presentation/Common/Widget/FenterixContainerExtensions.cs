/*
 * Registers the singletons that make up one toolbar under names derived from the toolbar view
 * type: a named toolbar model, a visibility controller, a widget collect policy, and a widget
 * controller built from the policy and the model. Order matters here. The model is resolved and
 * named before the controllers are injected with it, and the policy is registered before the
 * widget controller resolves it. The returned action resolves both controllers later so they get
 * created.
 */
using System;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    public static class FenterixContainerExtensions
    {
        /// <summary>
        /// Registers a toolbar. On call returns an action to resolve toolbar controllers
        /// </summary>
        public static Action<IFenterixContainer> RegisterToolbar<TToolBarView, TVisisbilityController, TCollectPolicy>(
            this IFenterixContainer container, string toolbarName)
            where TVisisbilityController : IToolbarVisibilityController
            where TCollectPolicy : IWidgetCollectPolicy
        {
            var toolBarViewName = typeof(TToolBarView).FullName;

            // Example: a view type Ns.MainToolbarView with policy type Ns.Policy gives the key
            // "Ns.MainToolbarViewNs.Policy".
            var collectPolicyName = toolBarViewName + typeof(TCollectPolicy).FullName;
            // This one name keys both the visibility controller and the widget controller, which
            // are registered under different service types.
            var visibilityControllerName = toolBarViewName + typeof(TVisisbilityController).FullName;

            // Only built here; it runs against whatever container the caller later passes in.
            var resolveToolbarControllers = new Action<IFenterixContainer>(c =>
            {
                c.Resolve<IToolbarVisibilityController>(visibilityControllerName);
                c.Resolve<IWidgetController>(visibilityControllerName);
            });

            container.RegisterSingletonInstance<IToolbarModel, ToolbarModel>(toolBarViewName);
            // Sets the toolbar name on the model resolved under the view type name, before that
            // model is injected into the controllers below.
            container.Resolve<IToolbarModel>(toolBarViewName).Name = toolbarName;

            // Registering toolbar visibilty controller for tool bar.
            container.RegisterSingletonInstance<IToolbarVisibilityController, TVisisbilityController>(
                visibilityControllerName,
                new FenterixInjectionConstructor(
                    container.Resolve<IToolbarModel>(toolBarViewName),
                    typeof(VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator),
                    typeof(VelnoLin.Shell.Contracts.Layout.ILayoutManager)));

            container.RegisterSingletonInstance<IWidgetCollectPolicy, TCollectPolicy>(collectPolicyName);

            // WidgetController registration for FenterixToolbar
            container.RegisterSingletonInstance<IWidgetController, WidgetController>(
                visibilityControllerName,
                new FenterixInjectionConstructor(
                    container.Resolve<IWidgetCollectPolicy>(collectPolicyName),
                    typeof(VelnoLin.Tools.Extensions.Threading.Contracts.IUIDispatcherContext),
                    container.Resolve<IToolbarModel>(toolBarViewName)));

            return resolveToolbarControllers;
        }
    }
}
