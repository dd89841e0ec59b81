/*
 * Offscreen parallel projection; MaxGrayValue is fixed at ushort.MaxValue, so windows scale over
 * the full 16-bit range.
 */
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal class VisuManagerThickSliceProjectionGpu
        : VisuManagerSliceProjectionBase<SceneModelParallelProjectionOffscreen, Scene2DProjectionParallel>
    {
        public VisuManagerThickSliceProjectionGpu(Scene2DSlice scene)
            : base(scene)
        {
        }

        internal override int MaxGrayValue => ushort.MaxValue;
    }
}
