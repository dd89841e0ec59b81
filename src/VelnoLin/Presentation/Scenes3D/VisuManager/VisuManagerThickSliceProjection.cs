/*
 * Thick-slice parallel projection; MaxGrayValue is fixed at ushort.MaxValue, so windows scale over
 * the full 16-bit range.
 */
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal class VisuManagerThickSliceProjection
        : VisuManagerSliceProjectionBase<SceneModelVolume2DParallelProjection, Scene2DProjectionParallel>
    {
        public VisuManagerThickSliceProjection(Scene2DSlice scene)
            : base(scene)
        {
        }

        internal override int MaxGrayValue => ushort.MaxValue;
    }
}
