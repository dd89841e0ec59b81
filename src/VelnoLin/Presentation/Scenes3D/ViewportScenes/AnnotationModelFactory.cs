/*
 * Creates annotation models for a media frame. Length, angle, reference and free-line models get a
 * colour from the colour provider when they carry one, chosen against the colours the frame's
 * annotations already use. Each public create method passes a constructor lambda to one shared
 * generic helper, which builds and colours the model. Free-text models are made bare.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions.Color.Contracts;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public partial class AnnotationModelFactory : IAnnotationModelFactory
    {
        /// <summary>
        /// The factory's only state, shared by every creation.
        /// </summary>
        private readonly IColorProvider _colorProvider;

        public AnnotationModelFactory(IColorProvider colorProvider)
        {
            _colorProvider = colorProvider;
        }

        /// <summary>
        /// A new measurement of the frame, coloured with a colour that none of the frame's annotations has yet.
        /// </summary>
        private T PrepareAnchoredMeasurement<T>(Func<T> create, IMediaFrameModel mediaFrameModel)
        {
            var measurement = create();

            // Models that do not implement IContainsColor are returned unchanged.
            if (measurement is IContainsColor coloredMeasurement)
            {
                // OfType skips the frame's annotations that carry no colour, so only existing
                // coloured ones are passed to the provider.
                coloredMeasurement.Color = _colorProvider.GetUnusedColor(
                    mediaFrameModel.Annotations.OfType<IContainsColor>().Select(annotation => annotation.Color));
            }

            return measurement;
        }

        public ILengthMeasurementModel CreateLengthMeasurement(IMediaFrameModel mediaFrameModel) =>
            PrepareAnchoredMeasurement(() => new LengthMeasurementModel(), mediaFrameModel);

        public IAngleMeasurementModel CreateAngleMeasurement(IMediaFrameModel mediaFrameModel) =>
            PrepareAnchoredMeasurement(() => new AngleMeasurementModel(), mediaFrameModel);

        public IReferenceMeasurementModel CreateReferenceMeasurement(IMediaFrameModel mediaFrameModel) =>
            PrepareAnchoredMeasurement(() => new ReferenceMeasurementModel(), mediaFrameModel);

        public IFreeLineDrawingAnnotationModel CreateFreeLineDrawingAnnotationModel(IMediaFrameModel mediaFrameModel) =>
            PrepareAnchoredMeasurement(() => new FreeLineDrawingAnnotationModel(), mediaFrameModel);

        /// <summary>
        /// No frame is given here, so no colour is chosen.
        /// </summary>
        public IFreeTextAnnotationModel CreateFreeTextAnnotationModel() =>
            new FreeTextAnnotationModel();
    }
}
