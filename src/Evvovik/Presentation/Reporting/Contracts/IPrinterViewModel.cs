using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view model PrinterViewModel, as the modules and views use it.
    /// </summary>
    public interface IPrinterViewModel
    {
        IPrinter Model { get; }

        string DisplayName { get; }
    }
}
