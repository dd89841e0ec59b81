using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// This abstract class provides capabilities for adapting SceneModels to Annotations, so annotations can be managed from the domain layer.
    /// </summary>
    public abstract class WidgetAnnotationAdapter<TAnnotationModel, TSceneModel> : AnnotationAdapter<TAnnotationModel>, IWidgetAnnotationAdapter<TAnnotationModel>
        where TAnnotationModel : class, IWidgetAnnotationModel
        where TSceneModel : class, ISceneModelInteractive
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// Protected internal to allow for extensibility and connecting with scene based and windows based settings, without public API.
        /// </summary>
        protected internal readonly TSceneModel SceneModel;

        private bool _started;

        private Action _interactionFinishedAction;

        private Action _interactionCancelledAction;

        protected WidgetAnnotationAdapter(TAnnotationModel annotation, TSceneModel sceneModel, AnnotationAdapterDIArgs diArgs) : base(annotation, diArgs)
        {
            // The scene model is stored before anything else because the visibility sync,
            // selection hook and activation below all go through this field.
            SceneModel = sceneModel;
            // Syncs initial visibility with the annotation so a hidden annotation never appears
            // when its widget is created.
            SceneModel.IsVisible = !Annotation.IsHidden;
            ((ISelectable)SceneModel).SelectionRequest += SceneModel_SelectionRequest;
            _eventAggregator = diArgs.EventAggregatorFactory();
            // Activation runs last, after the event aggregator is set, so OnBeforeActivate
            // overrides can rely on every field being assigned.
            Activate();
        }

        private void Activate()
        {
            OnBeforeActivate();
            SceneModel.Activate();
        }

        /// <summary>
        /// Called before activating the scene model
        /// </summary>
        protected internal virtual void OnBeforeActivate()
        {
        }

        /// <summary>
        /// Starts the interaction for this WidgetAnnotationAdapter
        /// <para />
        /// Note that this method is called for initial Annotation Creation only, not for the adaption of existing annotations
        /// </summary>
        /// <param name="interactionFinished">
        /// This action is called, if the interaction for this WidgetAnnotationAdapter finished
        /// </param>
        /// <param name="interactionCancelled">
        /// This action is called, if the interaction for this WidgetAnnotationAdapter was cancelled
        /// </param>
        public void Start(Action interactionFinished, Action interactionCancelled)
        {
            // Start is one-shot: a second call is ignored, so callbacks and event handlers are
            // never registered twice.
            if (_started) return;
            _started = true;
            _interactionFinishedAction = interactionFinished;
            _interactionCancelledAction = interactionCancelled;
            SceneModel.InteractionFinished += SceneModel_InteractionFinished;
            SceneModel.InteractionCancelled += SceneModel_InteractionCancelled;
            SceneModel.IsSelected = true;

            // The pre-create context must be set before StartInteraction so the scene routes input
            // to creating this object.
            SceneModel.Scene.Interaction.Context.Current = Evvovik.Quatato.Visualization.InteractionContexts.PreCreateObjectContext;
            SceneModel.StartInteraction();
        }

        private void SceneModel_SelectionRequest()
        {
            Annotation.IsSelected = true;
        }

        private void SceneModel_InteractionFinished(object sender, EventArgs args)
        {
            // Each handler unsubscribes itself, so the finished or cancelled action runs at most
            // once per Start.
            SceneModel.InteractionFinished -= SceneModel_InteractionFinished;
            _interactionFinishedAction.InvokeIfNotNull();
        }

        private void SceneModel_InteractionCancelled(object sender, EventArgs args)
        {
            SceneModel.InteractionCancelled -= SceneModel_InteractionCancelled;
            _interactionCancelledAction.InvokeIfNotNull();
        }

        /// <inheritdoc />
        public override void SetSelected(bool isSelected)
        {
            SceneModel.IsSelected = isSelected;
            SceneModel.Scene.RenderScene();
        }

        /// <inheritdoc />
        public override void SetVisibility(bool visibility)
        {
            SceneModel.IsVisible = visibility;
            SceneModel.Scene.RenderScene();
        }

        /// <summary>
        /// Finishes the interaction of this <see cref="IWidgetAnnotationAdapter"/>
        /// </summary>
        public void Finish()
        {
            SceneModel.Finish();
            // Restores the select context so later input selects objects instead of creating them.
            SceneModel.Scene.Interaction.Context.Current = Evvovik.Quatato.Visualization.InteractionContexts.SelectContext;
        }

        /// <inheritdoc />
        public override void OnDeactivateOverride()
        {
            ((ISceneModelInteractive)SceneModel).InteractionFinished -= SceneModel_InteractionFinished;
            ((ISceneModelInteractive)SceneModel).InteractionCancelled -= SceneModel_InteractionCancelled;
            ((ISelectable)SceneModel).SelectionRequest -= SceneModel_SelectionRequest;
            // Deactivation also resets the context, covering widgets removed while still in the
            // create interaction.
            SceneModel.Scene.Interaction.Context.Current = Evvovik.Quatato.Visualization.InteractionContexts.SelectContext;

            SceneModel.Deactivate();
            ((IDisposable)SceneModel).Dispose();
            // Renders after disposal so the removed widget disappears from the view.
            SceneModel.Scene.RenderScene();
        }
    }
}
