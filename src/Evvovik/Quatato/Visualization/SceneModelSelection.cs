namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel activates a selection on the scene.
    /// </summary>
    /// <seealso cref="Evvovik.Quatato.Visualization.SceneModel{VelnoLin.Visualization.Core43OpenGL.Scene}" />
    public class SceneModelSelection : SceneModel<Scene>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelSelection"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public SceneModelSelection(SceneModelConfig<Scene> config)
            : base(config)
        {
        }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            // This model adds only the selection interactor; deactivation does nothing extra.
            AddInteractor(new InteractorSelection(Priorities.Interactors[GetType()], Scene));
        }

        /// <summary>
        /// Called when deactivate.
        /// </summary>
        protected override void OnDeactivate()
        {
        }
    }
}
