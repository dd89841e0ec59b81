/*
 * Adds a checked state, read from the wrapped toggle model, to the base command widget view model.
 */
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    public class ToggleCommandWidgetViewModel<TContext> : CommandWidgetViewModel<TContext>, IToggleCommandWidgetViewModel
    {
        public ToggleCommandWidgetViewModel(IToggleCommandWidgetModel<TContext> widgetModel, CommandWidgetVisualizationInfo visualizationInfo) : base(widgetModel, visualizationInfo)
        {
        }

        public bool IsChecked => Model.InvokeIfTypeIs(((IToggleCommandWidgetModel<TContext> i) => i.IsChecked));

        protected override void UpdateWidgetCommand()
        {
            base.UpdateWidgetCommand();
            // IsChecked is raised after the base refresh, so bindings re-read the model's current
            // checked state.
            this.RaisePropertyChanged(nameof(IsChecked));
        }
    }
}
