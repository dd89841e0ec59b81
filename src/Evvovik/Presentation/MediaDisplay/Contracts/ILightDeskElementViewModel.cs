namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view model PlaceholderViewModel, as the modules and views use it.
    /// </summary>
    public interface ILightDeskElementViewModel
    {
        double X { get; }

        double Y { get; }

        int ZIndex { get; set; }
    }
}
