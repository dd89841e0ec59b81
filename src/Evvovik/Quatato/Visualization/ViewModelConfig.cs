/*
 * SceneModelConfig binds a typed scene to the renderer group, the interactor group and the
 * priorities that a scene model registers with. When the caller leaves these out, the scene's
 * default target groups and a priority of 1 are used. SceneModelConfigFactory hands out configs
 * for one scene whose renderer and interactor priorities grow on each call. This gives each model
 * created from it a distinct and rising priority.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelConfig<TScene> : SceneModelConfigBase where TScene : Scene
    {
        public TScene Scene { get; private set; }

        /// <summary>
        /// A null scene throws NullReferenceException while the base arguments are evaluated,
        /// before the body runs.
        /// </summary>
        public SceneModelConfig(TScene scene)
            : base(scene, scene.DefaultRenderTargetGroup, scene.DefaultInteractorTargetGroup, new PriorityInfo(1), new PriorityInfo(1))
        {
            Scene = scene;
        }

        public SceneModelConfig(TScene scene, RendererGroupList targetRendererGroup, InteractorGroup targetInteractorGroup)
            : base(scene, targetRendererGroup, targetInteractorGroup, new PriorityInfo(1), new PriorityInfo(1))
        {
            Scene = scene;
        }

        public SceneModelConfig(TScene scene, PriorityInfo rendererPriority, PriorityInfo interactorPriority)
            : base(scene, scene.DefaultRenderTargetGroup, scene.DefaultInteractorTargetGroup, rendererPriority, interactorPriority)
        {
            Scene = scene;
        }

        public SceneModelConfig(TScene scene, RendererGroupList targetRendererGroup, InteractorGroup targetInteractorGroup,
                                 PriorityInfo rendererPriority, PriorityInfo interactorPriority)
            : base(scene, targetRendererGroup, targetInteractorGroup, rendererPriority, interactorPriority)
        {
            Scene = scene;
        }
    }

    public class SceneModelConfigFactory<TScene> where TScene : Scene
    {
        public double InteractorPriorityStep { get; set; }
        public double RendererPriorityStep { get; set; }

        public SceneModelConfigFactory(TScene scene)
            : this(scene, 1.0, 1.0)
        {
        }

        /// <summary>
        /// The renderer start comes before the interactor start, which is the reverse of the field
        /// order. Both steps start at 1.0 and can be changed between calls.
        /// </summary>
        public SceneModelConfigFactory(TScene scene, double intitalRendererPriority, double initialInteractorPriority)
        {
            m_Scene = scene;
            m_NextInteractorPriority = initialInteractorPriority;
            m_NextRendererPriortiy = intitalRendererPriority;
            InteractorPriorityStep = 1.0;
            RendererPriorityStep = 1.0;
        }

        /// <summary>
        /// Example: a factory built with the scene alone returns priorities (1,1), then (2,2), then
        /// (3,3). If RendererPriorityStep is set to 0.5 after the first call, the renderer values
        /// go 1, 2, 2.5, because each step is added after the config is built.
        /// </summary>
        public SceneModelConfig<TScene> GetNext()
        {
            var retVal = new SceneModelConfig<TScene>(m_Scene, new PriorityInfo(m_NextRendererPriortiy), new PriorityInfo(m_NextInteractorPriority));
            m_NextRendererPriortiy += RendererPriorityStep;
            m_NextInteractorPriority += InteractorPriorityStep;
            return retVal;
        }

        private double m_NextInteractorPriority;
        private double m_NextRendererPriortiy;
        private TScene m_Scene;
    }
}
