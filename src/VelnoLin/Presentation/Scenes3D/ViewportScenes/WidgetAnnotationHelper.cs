/*
 * Creates an annotation when a supported interaction starts on the view, adds it to the view
 * model's model, and links the interaction's lifecycle to the annotation's widget adapter.
 * StartInteraction picks a factory method by the interaction's runtime type.
 * StartAnnotationInteraction then deselects existing annotations, adds the new one, finds its
 * adapter and starts it with finish and cancel callbacks. _interactionCanceledHandler is the
 * shared state: it is non-null while an annotation interaction is open, which blocks further
 * starts, and FinishInteraction and CancelInteraction set it back to null.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>
    /// Handles starting interactions on the view and presentation of the corresponding annotation on the
    /// Quatato.
    /// </summary>
    internal class WidgetAnnotationHelper
    {
        private readonly MediaFrameViewBase _view;
        private readonly IAnnotationModelFactory _annotationModelFactory;

        /// <summary>
        /// Holds the delegate subscribed to the running interaction's InteractionCanceled event, so
        /// that finishing can unsubscribe the same instance.
        /// </summary>
        private Action<Business.MediaManagement.Contracts.Interaction.IInteraction> _interactionCanceledHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetAnnotationHelper"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="annotationModelFactory">The annotation model factory for creating new annotations.</param>
        public WidgetAnnotationHelper(MediaFrameViewBase view, IAnnotationModelFactory annotationModelFactory)
        {
            _view = view;
            _annotationModelFactory = annotationModelFactory;
        }

        /// <summary>
        /// Starts the interaction.
        /// </summary>
        /// <param name="interactionContext">The interaction context.</param>
        public void StartInteraction(InteractionBase interactionContext)
        {
            // Ignores the request while another annotation interaction is still open, or when the
            // view model does not handle this context.
            if (_interactionCanceledHandler != null || !_view.ViewModel.HandlesInteraction(interactionContext))
            {
                return;
            }

            // Each check below assigns annotation only when the context is of that type; if no
            // type matches, annotation stays null and nothing starts. Free text is the one
            // annotation created without the model.
            IAnnotationModel annotation = null;
            interactionContext.InvokeIfTypeIs<DistanceMeasurementInteraction>(distanceMeasurementInteraction =>
                annotation = _annotationModelFactory.CreateLengthMeasurement(_view.ViewModel.Model));

            interactionContext.InvokeIfTypeIs<AngleMeasurementInteraction>(angleMeasurementInteraction =>
                annotation = _annotationModelFactory.CreateAngleMeasurement(_view.ViewModel.Model));

            interactionContext.InvokeIfTypeIs<ReferenceMeasurementInteraction>(referenceMeasurementInteraction =>
                annotation = _annotationModelFactory.CreateReferenceMeasurement(_view.ViewModel.Model));
             
            interactionContext.InvokeIfTypeIs<FreeLineDrawingInteraction>(freeLineDrawingInteraction =>
                annotation = _annotationModelFactory.CreateFreeLineDrawingAnnotationModel(_view.ViewModel.Model));

            interactionContext.InvokeIfTypeIs<FreeTextInteraction>(freeTextInteraction =>
                annotation = _annotationModelFactory.CreateFreeTextAnnotationModel());

            if (annotation != null)
            {
                StartAnnotationInteraction(annotation, interactionContext);
            }
        }

        private void StartAnnotationInteraction(IAnnotationModel annotation, Business.MediaManagement.Contracts.Interaction.IInteraction interaction)
        {
            // Clears every existing selection before the new annotation is added.
            _view.ViewModel.Model.Annotations.ForEach(a => a.IsSelected = false);

            _view.ViewModel.Model.AddAnnotation(annotation);

            // This lookup runs after AddAnnotation, and Single throws unless exactly one widget
            // adapter in the view refers to the new annotation.
            var adapter = _view.AnnotationQuatatoAdapters.OfType<IWidgetAnnotationAdapter<IAnnotationModel>>().Single(annotationAdapter => annotationAdapter.Annotation == annotation);
            // Captures the adapter, so a cancel raised by the interaction removes this particular
            // annotation.
            Action<Business.MediaManagement.Contracts.Interaction.IInteraction> canceledHandler = cancledInteraction => CancelInteraction(adapter);
            _interactionCanceledHandler = canceledHandler;
            interaction.InteractionCanceled += canceledHandler;
            // The first callback completes the interaction. The second handles a cancel coming
            // from the adapter: it unsubscribes the interaction handler before cancelling, so a
            // later InteractionCanceled event does not cancel a second time.
            adapter.Start(() => FinishInteraction(interaction), () =>
            {
                interaction.InteractionCanceled -= canceledHandler;
                CancelInteraction(adapter);
            });
        }

        private void FinishInteraction(Business.MediaManagement.Contracts.Interaction.IInteraction interaction)
        {
            interaction.Finish();
            // Unsubscribes the stored delegate, which is the instance added in
            // StartAnnotationInteraction. Clearing the field lets StartInteraction accept the next
            // interaction.
            interaction.InteractionCanceled -= _interactionCanceledHandler;
            _interactionCanceledHandler = null;
        }

        private void CancelInteraction(IWidgetAnnotationAdapter<IAnnotationModel> adapter)
        {
            adapter.Finish();
            // Removes the unfinished annotation from its annotated object, undoing the add made at
            // start.
            adapter.Annotation.AnnotatedObject.RemoveAnnotation(adapter.Annotation);
            _interactionCanceledHandler = null;
        }
    }
}
