/*
 * Turns a generic widget model into a ChangeMediaFrameTypeWidgetView with its view model attached.
 * Create narrows the model to IChangeMediaFrameTypeWidgetModel and adds a new listener from the
 * injected factory. It also passes in the stored visualization info and context menu helper.
 * WidgetCreationType reports the widget type this factory serves.
 */
namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    using System;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using Evvovik.Business.MediaDisplay.Contracts.Widgets;
    using Evvovik.Business.MediaDisplay.Widgets;
    using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

    /// <summary>
    /// Builds views for ChangeMediaFrameTypeWidget. Each view gets its own property-changed
    /// listener, while the visualization info and context menu helper are shared by all views.
    /// </summary>
    public class ChangeMediaFrameTypeWidgetViewFactory : IWidgetViewFactory
    {
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;

        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;

        private readonly INotifyPropertyChangedListenerFactory _notifyPropertyChangedListenerFactory;

        /// <summary>
        /// The three dependencies are stored exactly as given; the constructor performs no null
        /// checks.
        /// </summary>
        public ChangeMediaFrameTypeWidgetViewFactory(
            INotifyPropertyChangedListenerFactory notifyPropertyChangedListenerFactory,
            CommandWidgetVisualizationInfo visualizationInfo,
            ChangeViewContextMenuHelper changeViewContextMenuHelper)
        {
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _visualizationInfo = visualizationInfo;
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
        }

        public Type WidgetCreationType
        {
            get
            {
                return typeof(ChangeMediaFrameTypeWidget);
            }
        }

        /// <summary>
        /// TContext is used only to pass the model to GetWidgetModel. The view model is assigned
        /// through an object initializer, which runs after the view's constructor has completed.
        /// </summary>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            return new ChangeMediaFrameTypeWidgetView
                                 {
                                     ViewModel = new ChangeMediaFrameTypeWidgetViewModel(
                                         _notifyPropertyChangedListenerFactory.Create(),
                                         GetWidgetModel(widgetModel),
                                         _visualizationInfo,
                                         _changeViewContextMenuHelper)
                                 };
        }

        /// <summary>
        /// The as cast yields null both for a null model and for a model of any other type, and the
        /// method returns the cast result unchanged.
        /// </summary>
        private static IChangeMediaFrameTypeWidgetModel GetWidgetModel<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // Requires the model to implement IChangeMediaFrameTypeWidgetModel; the assertion runs
            // when the model is not of that type.
            IChangeMediaFrameTypeWidgetModel specifiedWidgetModel = widgetModel as IChangeMediaFrameTypeWidgetModel;
            Assertion.NotNull(specifiedWidgetModel, () => specifiedWidgetModel);
            return specifiedWidgetModel;
        }
    }
}
