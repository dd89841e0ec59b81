using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view model PaperSizeViewModel, as the modules and views use it.
    /// </summary>
    public interface IPaperSizeViewModel
    {
        PaperSize Model { get; }

        string DisplayName { get; }
    }
}
