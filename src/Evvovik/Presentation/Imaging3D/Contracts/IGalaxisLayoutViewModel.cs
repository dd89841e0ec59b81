namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model GalaxisLayoutViewModel, as the modules and views use it.
    /// </summary>
    public interface IGalaxisLayoutViewModel : IImaging3DLayoutViewModel
    {
        IInspectableMediaFrameVolPanoramaViewModel InspectablePanoramaVolume { get; }
    }
}
