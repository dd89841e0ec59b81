/*
 * Registers media-frame command widgets for add-ons. RegisterMediaFrameWidget wraps the typed
 * delegates in a FrameBasedWidgetConfiguration and puts it into the shared pool. It then registers
 * WrappingFrameBasedCommandWidget<TWidget> with the container for the light-desk toolbar and, if
 * an order delegate is given, records one order hint. The widget later finds its configuration in
 * the pool by TWidget.
 */
using System;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Common.V1.MediaUi;
using Evvovik.Api.Common.V1.Shell;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class WidgetRegistrar : IWidgetRegistrar
    {
        private readonly IFenterixContainer _container;
        private readonly ISidexisWidgetOrderRule _sidexisWidgetOrderRule;
        private readonly WidgetConfigurationPool _configurationPool;

        public WidgetRegistrar(IFenterixContainer container, ISidexisWidgetOrderRule sidexisWidgetOrderRule, WidgetConfigurationPool configurationPool)
        {
            _container = container;
            _sidexisWidgetOrderRule = sidexisWidgetOrderRule;
            _configurationPool = configurationPool;
        }

        public void RegisterMediaFrameWidget<TWidget>(
            string id, WidgetCategory widgetCategory, string iconUri, string enabledToolTip, string disabledToolTip,
            Func<TWidget> widgetFactory, Func<TWidget, IMediaFrame, CanExecuteResult> canExecute, Action<TWidget, IMediaFrame> execute,
            WidgetOrderDelegate order = null)
        {
            // The wrappers cast the object back to TWidget. The object they receive is the one
            // widgetFactory produced, so the casts match.
            var widgetConfiguration = new FrameBasedWidgetConfiguration(
                id, typeof(TWidget), widgetCategory, iconUri, enabledToolTip, disabledToolTip,
                () => widgetFactory(),
                (widget, context) =>
                {
                    return canExecute((TWidget)widget, context);
                },
                (widget, context) => { execute((TWidget)widget, context); });

            // Each TWidget may be registered only once: with two pool entries of the same type,
            // the widget's lookup with Single throws InvalidOperationException.
            _configurationPool.Add(widgetConfiguration);

            // The container gets only the widget type, the category, the icon and the tool tips.
            // The id and the delegates reach the widget through the pool.
            _container.RegisterCommandWidget<WrappingFrameBasedCommandWidget<TWidget>>(
                ToolbarRegistrationCategory.LightDesk,
                ToFenterixWidgetCategory(widgetCategory),
                iconUri, null, enabledToolTip, disabledToolTip, "DefaultGroup");

            // Takes the first existing hint for which order answers InsertBefore or InsertAfter,
            // places this widget one step from it, and ends. With a hint at 5, InsertBefore stores
            // 4 and InsertAfter stores 6. If no hint matches, nothing is added.
            if (order != null)
            {
                // The order delegate sees only each hint's Item1; Item2 is the position that gets
                // shifted by one.
                foreach (var t in _sidexisWidgetOrderRule.GetOrderHints())
                {
                    switch (order(t.Item1))
                    {
                        case WidgetOrderHint.InsertBefore:
                            _sidexisWidgetOrderRule.AddOrderHint(widgetConfiguration.Id, t.Item2 - 1);
                            return;
                        case WidgetOrderHint.InsertAfter:
                            _sidexisWidgetOrderRule.AddOrderHint(widgetConfiguration.Id, t.Item2 + 1);
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each API category to the framework category of the same name. An unknown value
        /// throws ArgumentOutOfRangeException; because RegisterMediaFrameWidget calls this after
        /// adding to the pool, the pooled entry remains while the container registration never
        /// happens.
        /// </summary>
        private static WidgetCategories ToFenterixWidgetCategory(WidgetCategory widgetCategory)
        {
            switch (widgetCategory)
            {
                case WidgetCategory.UserDefined:
                    return WidgetCategories.UserDefined;
                case WidgetCategory.FrameManipulation:
                    return WidgetCategories.FrameManipulation;
                case WidgetCategory.WorkspaceManipulation:
                    return WidgetCategories.WorkspaceManipulation;
                case WidgetCategory.Info:
                    return WidgetCategories.Info;
                case WidgetCategory.Layout:
                    return WidgetCategories.Layout;
                case WidgetCategory.Analysis:
                    return WidgetCategories.Analysis;
                case WidgetCategory.Printing:
                    return WidgetCategories.Printing;
                default:
                    throw new ArgumentOutOfRangeException("widgetCategory", widgetCategory, null);
            }
        }
    }
}
