namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// The actions of the print preview toolbar on the previewed document.
    /// </summary>
    public enum PrintPreviewAction
    {
        FitPage,
        FitWidth,
        ActualSize,
        ZoomIn,
        ZoomOut
    }
}
