namespace Evvovik.Quatato.MediaManagement.Framework.VisualizationInterface
{
    /// <summary>
    /// The 3D volume frame as the visualization framework names it; the media frame factory lists it among the
    /// frame interfaces that it knows. Nothing calls a member of it.
    /// </summary>
    public interface IMediaFrameVol3DModel
    {
    }
}
