namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The parallel projection of a volume that the native renderer computes off screen on the graphics card.
    /// Plain: the Direct3D renderer is not rebuilt, so the projection is computed as the parallel projection it
    /// derives from computes it.
    /// </summary>
    public class SceneModelParallelProjectionOffscreen : SceneModelVolume2DParallelProjection
    {
        public SceneModelParallelProjectionOffscreen(SceneModelConfig<Scene2DProjectionParallel> config, Domain.VolumeScan volume, Domain.ITransferFuncLutProvider<uint> transferFunction)
            : base(config, volume, transferFunction)
        {
        }
    }
}
