/*
 * Creates button views for command widgets. One visualization info object is held for the
 * factory's lifetime and shared by every view it creates. Each Create call writes the model's
 * short type name into that info, wraps the model in a CommandWidgetViewModel and sets that as the
 * new ButtonWidgetView's view model.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    public class ButtonWidgetViewFactory<TWidgetType> : IWidgetViewFactory
    {
        private CommandWidgetVisualizationInfo _visualizationInfo;

        public ButtonWidgetViewFactory(CommandWidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        public Type WidgetCreationType { get { return typeof(TWidgetType); } }

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            string fullname = widgetModel.GetType().ToString();
            // Keeps the text after the last dot of the runtime type name, so
            // "Acme.Tools.SaveWidget" becomes "SaveWidget". With no dot, LastIndexOf gives -1 and
            // the whole name is kept. This rewrites Name on the shared info, but each view model
            // copies Name when it is constructed.
            _visualizationInfo.Name = fullname.Substring(fullname.LastIndexOf('.') + 1);
            var viewModel = new CommandWidgetViewModel<TContext>(GetCommandWidgetModel(widgetModel), _visualizationInfo);
            return new ButtonWidgetView() { ViewModel = viewModel };
        }

        private static ICommandWidgetModel<TContext> GetCommandWidgetModel<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The as cast yields null for a model that does not implement
            // ICommandWidgetModel<TContext>, and that result is passed to Assertion.NotNull before
            // it is returned.
            var commandWidgetModel = widgetModel as ICommandWidgetModel<TContext>;
            Assertion.NotNull(commandWidgetModel, () => commandWidgetModel);
            return commandWidgetModel;
        }
    }
}
