/*
 * Button widget view model exposing its icon, brush resource name, command, and enabled and
 * disabled tooltips.
 */
using System.Windows.Input;

namespace VelnoLin.Shell.Widgets.Contracts.ButtonWidget
{
    public interface ICommandWidgetViewModel : IWidgetViewModel
    {
        string Icon { get; }
        string IconBrushResourceName { get; }
        ICommand WidgetCommand { get; }
        string ToolTipEnabled { get; }
        string ToolTipDisabled { get; }
    }
}
