namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// Contract of the view model PrinterSettingsWidgetViewModel, as the modules and views use it.
    /// </summary>
    public interface IPrinterSettingsWidgetViewModel
    {
    }
}
