/*
 * Registers API media-frame widgets with the platform. Each registration stores a
 * FrameBasedWidgetConfiguration in the shared pool and registers a
 * WrappingFrameBasedCommandWidget<TWidget> command widget in the container under the mapped
 * toolbar and widget categories. It can also place the widget relative to existing ones through
 * the order rule. Two switch methods translate the API category enums to platform values and throw
 * for unmapped values.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Common.V2.Internal.Shell;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;
using Evvovik.Api.Common.V2.Widgets.Toolbar;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Api.Common.V2.Internal.Widgets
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

        /// <summary>
        /// The id becomes the configuration's Id, which is also the key under which an order hint
        /// is added.
        /// </summary>
        public void RegisterMediaFrameWidget<TWidget>(
            string id,
            WidgetCategory widgetCategory,
            ToolbarCategory toolbarCategory,
            string iconUri,
            string enabledToolTip,
            string disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget,
            IMediaFrame> execute,
            WidgetOrderDelegate order = null)
        {
            // The configuration stores untyped delegates, so the caller's typed callbacks are
            // wrapped with casts back to TWidget; a widget of another type makes the cast throw.
            var configuration = new FrameBasedWidgetConfiguration(
                id: id,
                widgetType: typeof(TWidget),
                widgetCategory: widgetCategory,
                iconUri: iconUri,
                enabledToolTip: enabledToolTip,
                disabledToolTip: disabledToolTip,
                widgetFactory: () => widgetFactory(),
                canExecute: (widget, context) => canExecute((TWidget) widget, context),
                execute: (widget, context) => execute((TWidget) widget, context));

            // The pool add comes before the category conversions below, so an unmapped category
            // throws after the configuration is already pooled.
            _configurationPool.Add(configuration);

            // The icon and tooltips go both into the configuration and into this registration, and
            // no icon brush resource is set.
            _container.RegisterCommandWidget<WrappingFrameBasedCommandWidget<TWidget>>(
                registrationCategories: ToFenterixToolbarCategory(toolbarCategory),
                widgetCategory: ToFenterixWidgetCategory(widgetCategory),
                icon: iconUri,
                iconBrushResourceName: null,
                enabledToolTip: enabledToolTip,
                disabledToolTip: disabledToolTip);

            // Without an order delegate, no order hint is added for this widget.
            if (order == null)
                return;

            // Hints are tried in the order GetOrderHints returns them. Item1 goes to the delegate
            // and Item2 is that widget's numeric hint. The first Decrease or Increase answer
            // decides, so a neighbour at 40 gives 39 or 41. Any other answer moves on, and if none
            // matches, no hint is added.
            foreach (var otherWidget in _sidexisWidgetOrderRule.GetOrderHints())
            {
                switch (order(otherWidget.Item1))
                {
                    case WidgetOrderHint.Decrease:
                        _sidexisWidgetOrderRule.AddOrderHint(configuration.Id, otherWidget.Item2 - 1);
                        return;
                    case WidgetOrderHint.Increase:
                        _sidexisWidgetOrderRule.AddOrderHint(configuration.Id, otherWidget.Item2 + 1);
                        return;
                }                
            }
        }

        /// <summary>
        /// Performs the same registration with the toolbar fixed to Workspace2D, which maps to the
        /// light desk category.
        /// </summary>
        public void RegisterMediaFrameWidget<TWidget>(
            string id,
            WidgetCategory widgetCategory,
            string iconUri,
            string enabledToolTip,
            string disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget,
            IMediaFrame> execute,
            WidgetOrderDelegate order = null
            )
        {
            RegisterMediaFrameWidget(id, widgetCategory, ToolbarCategory.Workspace2D, iconUri, enabledToolTip, disabledToolTip, widgetFactory, canExecute, execute, order);
        }

        /// <summary>
        /// Maps each measurement category one to one; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static VelnoLin.Shell.Widgets.Contracts.WidgetCategories ToFenterixWidgetCategory(WidgetCategory widgetCategory)
        {
            switch (widgetCategory)
            {
                case WidgetCategory.MeasurementLines:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementLines;
                case WidgetCategory.MeasurementAngle:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementAngle;
                case WidgetCategory.MeasurementProbe:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementProbe;
                case WidgetCategory.MeasurementEllipse:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementEllipse;
                case WidgetCategory.MeasurementRectangle:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementRectangle;
                case WidgetCategory.MeasurementTools:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementTools;
                case WidgetCategory.MeasurementSensor:
                    return VelnoLin.Shell.Widgets.Contracts.WidgetCategories.MeasurementSensor;
            }

            throw new ArgumentOutOfRangeException(nameof(widgetCategory), widgetCategory, null);
        }

        /// <summary>
        /// MainToolbar and ExaminationToolbars map to predefined category collections, and each
        /// workspace value maps to a single category. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private IEnumerable<VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory> ToFenterixToolbarCategory(ToolbarCategory toolbarCategory)
        {
            switch (toolbarCategory)
            {
                case ToolbarCategory.MainToolbar:
                    return Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.All;
                case ToolbarCategory.ExaminationToolbars:
                    return Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.AllExaminationWorkspaces;
                case ToolbarCategory.Workspace3D:
                    return new VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory[] { Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.Imaging3D };
                case ToolbarCategory.Workspace2D:
                    return new VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory[] { Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.LightDesk };
                case ToolbarCategory.WorkspaceCompare:
                    return new VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory[] { Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.MediaCompare };
                case ToolbarCategory.WorkspacePrintPreview:
                    return new VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory[] { Evvovik.Sidexis.Business.Common.Contracts.ToolbarRegistrationCategory.PrintPreview };
            }

            throw new ArgumentOutOfRangeException(nameof(toolbarCategory), toolbarCategory, null);
        }
    }
}
