using VelnoLin.Data.Dto.Viewsets;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The layout that places the frames of the light desk in the view boxes of a viewset.
    /// </summary>
    public interface IViewsetLayoutTemplate : ILightDeskLayoutTemplate
    {
        ViewsetDto ViewsetDto { get; set; }
    }
}
