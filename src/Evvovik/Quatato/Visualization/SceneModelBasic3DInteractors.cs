namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModels adds basic interactors for navigation in 3D to a Scene3D scene.
    /// </summary>
    public class SceneModelBasic3DInteractors : SceneModel<Scene3D>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelBasic3DInteractors"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public SceneModelBasic3DInteractors(SceneModelConfig<Scene3D> config)
            : base(config)
        {
        }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            // Rotation gets a fixed priority of 0.5 while panning and touch use the configured
            // interactor priority, so their relative order depends on the configuration.
            AddInteractor(new InteractorRotation3D(new PriorityInfo(0.5), Scene));
            AddInteractor(new InteractorPanning(InteractorPriority, Scene));

            var interactor = new InteractorTouch3D(InteractorPriority, Scene);
            AddInteractor(interactor);
        }
    }
}
