using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Shell.Widgets.ButtonWidget;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// Represents the standard print widget in the workspace toolbars.
    /// </summary>
    /// <typeparam name="TContext">Type that describes the printing context.</typeparam>
    public class PrintWidgetViewModel<TContext>
        : CommandWidgetViewModel<TContext>
    {
        private List<ContextMenuItem> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintWidgetViewModel{TContext}"/> class.
        /// </summary>
        /// <param name="printActionLocator">The printing action locator.</param>
        /// <param name="widgetModel">The printing widget model.</param>
        /// <param name="visualizationInfo">The visualization info.</param>
        public PrintWidgetViewModel(IPrintActionLocator printActionLocator,
            ICommandWidgetModel<TContext> widgetModel,
            CommandWidgetVisualizationInfo visualizationInfo)
            : base(widgetModel, visualizationInfo)
        {
            // Keeps only actions whose SupportedType accepts TContext. An IMediaFrameModel action
            // appears for that context type or any type deriving from it.
            var compatibleActions = printActionLocator.PrintActions.Where(pa => pa.SupportedType.IsAssignableFrom(typeof(TContext))).ToList();

            // Items are built once. Actions the locator offers after construction never appear in
            // this menu.
            _items = compatibleActions.ConvertAll(action =>
                new ContextMenuItem(action.DisplayName, action.DisplayName,
                    () => Execute(action),
                    () => CanExecute(action),
                    action.Tooltip,
                    action.Icon
                ));
        }

        /// <inheritdoc />
        public IEnumerable<ContextMenuItem> Items => _items;

        private bool CanExecute(IPrintAction action)
        {
            // Reads the context on every query, because it can change or be null. A null context
            // disables every item.
            return Model is ICommandWidgetModel<TContext> model && model.Context != null && action.CanExecute(model.Context);
        }

        private void Execute(IPrintAction action)
        {
            // Checks again so that a menu item invoked while the context is null does nothing.
            if (Model is ICommandWidgetModel<TContext> model && model.Context != null)
                action.Execute(model.Context);
        }
    }
}
