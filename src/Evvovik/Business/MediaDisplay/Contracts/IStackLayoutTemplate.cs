namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The layout that stacks the frames of the light desk.
    /// </summary>
    public interface IStackLayoutTemplate : ILightDeskLayoutTemplate
    {
    }
}
