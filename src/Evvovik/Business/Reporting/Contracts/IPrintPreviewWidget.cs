using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// A command widget of the print preview toolbar that carries out one <see cref="PrintPreviewAction"/>.
    /// </summary>
    public interface IPrintPreviewWidget : ICommandWidgetModel<IPrintMediaModel>
    {
        PrintPreviewAction PrintPreviewAction { get; }
    }
}
