/*
 * Builds toggle button views for widget models of the generic type argument. Each view gets a
 * toggle view model that wraps the model and the visualization info shared by this factory.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    public class ToggleButtonWidgetViewFactory<TWidgetType> : IWidgetViewFactory
    {
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;

        public ToggleButtonWidgetViewFactory(CommandWidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        /// <summary>
        /// The generic argument, not the model type, tells which widget type this factory serves.
        /// </summary>
        public Type WidgetCreationType => typeof(TWidgetType);

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            var widgetView = new ToggleButtonWidgetView
            {
                ViewModel = new ToggleCommandWidgetViewModel<TContext>(GetToggleCommandWidgetModel(widgetModel), _visualizationInfo)
            };

            return widgetView;
        }

        private static IToggleCommandWidgetModel<TContext> GetToggleCommandWidgetModel<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // A model that does not implement the toggle interface yields null from this cast,
            // which the assertion then checks before the view model is built.
            var toggleCommandWidgetModel = widgetModel as IToggleCommandWidgetModel<TContext>;
            Assertion.NotNull(toggleCommandWidgetModel, () => toggleCommandWidgetModel);
            return toggleCommandWidgetModel;
        }
    }
}
