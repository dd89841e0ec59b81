/*
 * Starts and ends interactive point-based measurement annotations on a media frame view.
 * StartPointBasedMeasurement picks an annotation model by the interaction's type, and
 * StartAnnotation adds it to the view model and hands it to the matching view adapter. The
 * adapter's completion callback runs the shared _finishAction, and the interaction's cancel or
 * finish event leads to EndPointBasedMeasurement. InteractionChangedHandler being non-null marks a
 * measurement in progress, which blocks a new one until it is cleared.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    internal class PointBasedMeasurementHelper
    {
        private readonly MediaFrameViewBase _view;
        private readonly IAnnotationModelFactory _annotationModelFactory;
        /// <summary>
        /// Called through the adapter's completion callback; it is swapped for a no-op while
        /// ending, so a late callback cannot finish the interaction again.
        /// </summary>
        private Action<IInteraction> _finishAction = interaction => interaction.Finish();
        private Action<IInteraction> InteractionChangedHandler;

        public PointBasedMeasurementHelper(MediaFrameViewBase view, IAnnotationModelFactory annotationModelFactory)
        {
            _annotationModelFactory = annotationModelFactory;
            _view = view;
        }

        public void StartPointBasedMeasurement(PointBasedMeasurementInteraction interactionContext)
        {
            // A non-null handler means a measurement is still running, so a second start request
            // is ignored.
            if (InteractionChangedHandler == null && _view.ViewModel.HandlesInteraction(interactionContext))
            {
                IAnnotationModel annotation = null;
                interactionContext.InvokeIfTypeIs<DistanceMeasurementInteraction>(distanceMeasurementInteraction =>
                 { annotation = _annotationModelFactory.CreateLengthMeasurement(_view.ViewModel.Model); });
                interactionContext.InvokeIfTypeIs<AngleMeasurementInteraction>(angleMeasurementInteraction =>
                { annotation = _annotationModelFactory.CreateAngleMeasurement(_view.ViewModel.Model); });
                interactionContext.InvokeIfTypeIs<ReferenceMeasurementInteraction>(referenceMeasurementInteraction =>
                { annotation = _annotationModelFactory.CreateReferenceMeasurement(_view.ViewModel.Model); });
                interactionContext.InvokeIfTypeIs<FreeLineDrawingInteraction>(freeLineDrawingInteraction =>
                { annotation = _annotationModelFactory.CreateFreeLineDrawingAnnotationModel(_view.ViewModel.Model); });
                // Interaction types with no matching branch leave annotation null, and nothing is
                // added.
                if (annotation != null)
                {
                    StartAnnotation(annotation, interactionContext);
                }
            }
        }

        private void StartAnnotation(IAnnotationModel annotation, IInteraction interaction)
        {
            // Deselecting all existing annotations leaves the new one as the only candidate for
            // selection.
            _view.ViewModel.Model.Annotations.ForEach(annotationModel => { annotationModel.IsSelected = false; });
            _view.ViewModel.Model.AddAnnotation(annotation);
            // Single throws if no adapter, or more than one, wraps the new annotation; the cast
            // gives null for adapters that are not point-based.
            var adapter = _view.AnnotationQuatatoAdapters.Single(annotationAdapter => annotationAdapter.Annotation == annotation) as IPointBasedMeasurementAdapter<IAnchoredAnnotationModel>;
            if (adapter != null)
            {
                // One handler serves both cancel and finish, so either outcome ends the
                // measurement the same way.
                InteractionChangedHandler = i => EndPointBasedMeasurement(adapter);
                interaction.InteractionCanceled += InteractionChangedHandler;
                interaction.InteractionFinished += InteractionChangedHandler;
                _finishAction = i => i.Finish();
                adapter.Start(() => { _finishAction(interaction); });
            }
        }

        private void EndPointBasedMeasurement(IPointBasedMeasurementAdapter<IAnchoredAnnotationModel> adapter)
        {
            // Set first so that callbacks raised during TryFinish do nothing.
            _finishAction = interaction => { };
            // A failed TryFinish discards the annotation instead of keeping a degenerate one.
            bool everythingIsWayTooSmall = !adapter.TryFinish();
            if (everythingIsWayTooSmall)
            {
                _view.ViewModel.Model.RemoveAnnotation(adapter.Annotation);
            }

            // Clearing the handler lets StartPointBasedMeasurement accept the next measurement.
            InteractionChangedHandler = null;
        }
    }
}
