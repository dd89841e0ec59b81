using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The projection of a volume along a spline (the panorama) that the native renderer computes off screen on
    /// the graphics card. Plain: the Direct3D renderer is not rebuilt, so the projection is computed as the
    /// spline projection it derives from computes it.
    /// </summary>
    public class SceneModelSplineProjectionOffscreen : SceneModelVolume2DSplineProjection
    {
        public SceneModelSplineProjectionOffscreen(SceneModelConfig<Scene2DProjectionSplineRoi> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction)
            : base(config, volume, transferFunction)
        {
        }
    }
}
