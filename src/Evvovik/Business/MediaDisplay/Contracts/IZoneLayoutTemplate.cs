namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The layout that places the frames of the light desk in zones by their anatomic region and time.
    /// </summary>
    public interface IZoneLayoutTemplate : ILightDeskLayoutTemplate
    {
    }
}
