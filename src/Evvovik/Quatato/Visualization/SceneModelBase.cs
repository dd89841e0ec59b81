namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Base class for scene models.
    /// A scene model defines a class of scene objects to visualize.
    /// It handles the scene objects' visualizations (including creation, update, activation and disposal.)
    /// To synchronize scene models, all scene models need to access the centralized and synchronized renderer and interactor groups.
    /// </summary>
    public abstract class SceneModelBase : IDisposable
    {
        protected List<InteractorBase> m_Interactors = new List<InteractorBase>();
        protected List<RendererBase> m_Renderers = new List<RendererBase>();
        private InteractorGroup _targetInteractorGroup;
        private RendererGroupList _targetRendererGroup;
        private readonly Scene _sceneBase;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelBase"/> class.
        /// </summary>
        /// <param name="config">The config.</param>
        public SceneModelBase(SceneModelConfigBase config)
        {
            _sceneBase = config.Scene;
            _targetInteractorGroup = config.TargetInteractorGroup;
            _targetRendererGroup = config.TargetRendererGroup;
            // The setters are private, so both priorities stay fixed for the lifetime of this
            // instance.
            this.InteractorPriority = config.InteractorPriority;
            this.RendererPriority = config.RendererPriority;

            // Projection image generation is on by default; the other flags start false.
            this.ForceProjectionImageGeneration = true;
            // Registers with the scene before any derived constructor body has run, so the scene
            // can hold a partly constructed model; it stays in SceneModels until Dispose.
            _sceneBase.SceneModels.Add(this);
        }

        /// <summary>
        /// Gets or sets the interactor group the interactors should be added to automatically.
        /// </summary>
        /// <value>
        /// The target interactor group.
        /// </value>
        public InteractorGroup TargetInteractorGroup
        {
            get { return _targetInteractorGroup; }
            set
            {
                // Interactors are removed through whatever TargetInteractorGroup is at removal
                // time, so switching groups while some are held would try to remove them from a
                // group that never received them.
                if (this.m_Interactors.Count > 0)
                {
                    throw new InvalidOperationException("TargetInteractorGroup can only be changed, if SceneModel" +
                                                        " has currently no interactors.");
                }
                _targetInteractorGroup = value;
            }
        }
        /// <summary>
        /// Gets or sets the rendererers' target renderer group.
        /// </summary>
        /// <value>
        /// The target renderer group.
        /// </value>
        public RendererGroupList TargetRendererGroup
        {
            get { return _targetRendererGroup; }
            set
            {
                // Same rule as for interactors: renderers are removed through the current
                // TargetRendererGroup, so it may only change while m_Renderers is empty.
                if (this.m_Renderers.Count > 0)
                {
                    throw new InvalidOperationException("TargetRendererGroup can only be changed, if SceneModel" +
                                                        " has currently no renderers.");
                }
                _targetRendererGroup = value;
            }
        }
        /// <summary>
        /// Gets the priority for the renderes.
        /// Changing the priority while the scene model is active, has no effect until reactivisation.
        /// </summary>
        /// <value>
        /// The renderer priority.
        /// </value>
        public PriorityInfo RendererPriority { get; private set; }
        /// <summary>
        /// Gets the priority for the interactors.
        /// Changing the priority while the scene model is active, has no effect until reactivisation.
        /// </summary>
        /// <value>
        /// The interactor priority.
        /// </value>
        public PriorityInfo InteractorPriority { get; private set; }
        /// <summary>
        /// Gets the scene the scene model is applied to.
        /// </summary>
        /// <value>
        /// The scene.
        /// </value>
        public Scene Scene
        {
            get
            {
                return _sceneBase;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the scene model is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if scene model is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; private set; }
        /// <summary>
        /// Gets or sets a value indicating whether scene objects can be moved relative to the scene.
        /// </summary>
        /// <value>
        ///   <c>true</c> if moving scene objects is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool EnableInteracting { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [force synchronous projection image generation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force synchronous projection image generation]; otherwise, <c>false</c>.
        /// </value>
        public bool ForceSynchronousProjectionImageGeneration { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [force projection image generation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force projection image generation]; otherwise, <c>false</c>.
        /// </value>
        public bool ForceProjectionImageGeneration { get; set; }

        /// <summary>Finalizes an instance of the <see cref="SceneModelBase"/> class.</summary>
        ~SceneModelBase()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Adds the interactor to the target interactor group and also holds
        /// a reference to it in this model (so the interactor also is accessible
        /// by sub classes.)
        /// </summary>
        /// <param name="interactor">The interactor.</param>
        protected internal virtual void AddInteractor(InteractorBase interactor)
        {
            // Added to the local list before the group, so a throw from the group still leaves the
            // interactor tracked here and removable.
            this.m_Interactors.Add(interactor);
            this.TargetInteractorGroup.AddInteractor(interactor);
        }

        /// <summary>
        /// Adds the renderer to the target renderer group and also holds
        /// a reference to it in this model (so the renderer also is accessible
        /// by sub classes.)
        /// </summary>
        /// <param name="r">The renderer.</param>
        protected internal virtual void AddRenderer(RendererBase r)
        {
            this.m_Renderers.Add(r);
            this.TargetRendererGroup.AddRenderer(r);
        }

        protected internal virtual void RemoveRenderer(RendererBase r)
        {
            // Taken out of the group before Dispose so the group never holds a disposed renderer.
            this.TargetRendererGroup.RemoveRenderer(r);
            this.m_Renderers.Remove(r);
            r.Dispose();
        }

        /// <summary>
        /// Activates this instance.
        /// Activates the scene model. The visualization starts to track all objects of its SceneObjectClassFilter and visualizes its scene objects.
        /// </summary>
        public void Activate()
        {
            // Repeated calls return here, so OnBeginRendering is never subscribed twice.
            if (this.IsActive)
            {
                return;
            }
            // Set before OnActivate so the override already sees the model as active.
            this.IsActive = true;
            Scene.Rendering.BeginRenderingEvent += this.OnBeginRendering;
            this.OnActivate();
        }

        /// <summary>
        /// Implements the action when the scene model gets active
        /// </summary>
        protected abstract void OnActivate();

        /// <summary>
        /// Deactivates this instance.
        /// Deactivates the scene model. The visualizations are removed from the renderers and are not valid anymore.
        /// </summary>
        public void Deactivate()
        {
            if (!this.IsActive)
            {
                return;
            }
            // Cleared first so a second Deactivate, even one reached from the removals below,
            // returns early. Interactors go before renderers, and OnDeactivate runs after the
            // model's own items are gone.
            this.IsActive = false;
            this.RemoveAllInteractors();
            this.RemoveAllRenderers();
            Scene.Rendering.BeginRenderingEvent -= this.OnBeginRendering;
            this.OnDeactivate();
        }

        internal void RemoveAllInteractors()
        {
            // Removes from the group and disposes directly instead of calling RemoveInteractor,
            // which would change m_Interactors during this foreach; the list is cleared once
            // afterwards.
            foreach (var interactor in this.m_Interactors)
            {
                this.TargetInteractorGroup.RemoveInteractor(interactor);
                interactor.Dispose();
            }
            this.m_Interactors.Clear();
        }

        internal void RemoveAllRenderers()
        {
            // Walks backwards because RemoveRenderer deletes from m_Renderers; a forward index
            // would skip every second item and a foreach would throw on the modified list.
            for (int i = this.m_Renderers.Count - 1; i >= 0; i--)
            {
                this.RemoveRenderer(this.m_Renderers[i]);
            }
        }

        protected internal virtual void RemoveInteractor(InteractorBase interactor)
        {
            this.TargetInteractorGroup.RemoveInteractor(interactor);
            this.m_Interactors.Remove(interactor);
            interactor.Dispose();
        }

        /// <summary>
        /// Implements the actions to perform when the scene model is desactivated.
        /// </summary>
        protected virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Called when scene begins rendering.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected virtual void OnBeginRendering(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(false) would otherwise run again from the finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregisters from the scene and removes all interactors and renderers.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs on both paths, so a finalized model is also unregistered; with disposing false
            // no interactors, renderers or event handlers are touched.
            _sceneBase.SceneModels.Remove(this);

            if (disposing)
            {
                // Stops the scene's rendering cycle from calling into a disposed model.
                Scene.Rendering.BeginRenderingEvent -= this.OnBeginRendering;
                this.RemoveAllInteractors();
                this.RemoveAllRenderers();
            }
        }
        #endregion
    }
}
