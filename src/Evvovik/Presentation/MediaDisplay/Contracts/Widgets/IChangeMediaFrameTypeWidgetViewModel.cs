namespace Evvovik.Presentation.MediaDisplay.Contracts.Widgets
{
    /// <summary>
    /// Contract of the view model ChangeMediaFrameTypeWidgetViewModel, as the modules and views use it.
    /// </summary>
    public interface IChangeMediaFrameTypeWidgetViewModel
    {
    }
}
