using System;
using Evvovik.Quatato.Utilities;
using Image = VelnoLin.Tools.CppCliLib.Image2DUShortCli;

namespace Evvovik.Quatato.Visualization
{
    // The native half of SceneModelVolume2DSplineProjection: the curved projection of the volume along the spline
    // is computed by the native imaging library, which is not part of this build (see stubs/VelnoLin.Tools.CppCliLib).
    // Here it is plain: the image has the size of the render rectangle in samples and its pixels stay zero (black).

    public partial class SceneModelVolume2DSplineProjection
    {
        private static Image ComputeProjection(SceneModels.SplineProjectionData data, OrientedRectangle rectangle)
        {
            int width = Math.Max(1, (int)Math.Ceiling(rectangle.U.Length / data.Resolution));
            int height = Math.Max(1, (int)Math.Ceiling(rectangle.V.Length / data.Resolution));
            return new Image(width, height);
        }
    }
}
