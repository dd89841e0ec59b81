using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view model PrinterSelectionWidgetViewModel, as the modules and views use it: the
    /// view model of a toolbar widget.
    /// </summary>
    public interface IPrintSelectionWidgetViewModel : IWidgetViewModel
    {
    }
}
