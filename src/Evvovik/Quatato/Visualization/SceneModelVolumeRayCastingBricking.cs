/*
 * Scene model that activates the bricking ray-casting renderer in place of the plain one. It
 * reuses the base construction and priority key, and AddRenderer places the new renderer in the
 * group's ray-cast slot.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolumeRayCastingBricking : SceneModelVolumeRayCasting
    {
        public SceneModelVolumeRayCastingBricking(SceneModelConfig<Scene3DVolumetric> config,
                                                  DerivedVolumesVolumeRendering volumes,
                                                  VolumeRenderingVisSettings vrSettings)
            : base(config, volumes, vrSettings)
        {
        }

        protected override void OnActivate()
        {
            RendererVolumeRayCastingBricking volRen = new RendererVolumeRayCastingBricking(
                Priorities.Renderers[typeof(SceneModelVolumeRayCasting)],
                Scene,
                this);
            AddRenderer(volRen);
        }
    }
}
