/*
 * Extension predicates that sort an annotation model into groups by its runtime type: user-defined
 * measurements and drawings, or position guides; a null model yields false from both.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    public static class IAnnotationModelExtensions
    {
        /// <summary>
        /// True for angle, length and reference measurements and free-line drawings; checks
        /// interfaces, so any implementing class matches.
        /// </summary>
        public static bool IsUserDefinedAnnotation(this IAnnotationModel it) 
        { 
            return   it is IAngleMeasurementModel     
                   || it is ILengthMeasurementModel    
                   || it is IReferenceMeasurementModel 
                   || it is IFreeLineDrawingAnnotationModel;
        }

        /// <summary>
        /// Only the panorama curve check uses an interface; the other four match those classes or
        /// classes derived from them.
        /// </summary>
        public static bool IsPositionGuideAnnotation(this IAnnotationModel annotationModel)
        {
            return (annotationModel is FocusPointAnnotationModel) ||
                   (annotationModel is IPanoramaCurveAnnotationModel) ||
                   (annotationModel is RectangleAnnotationModel) ||
                   (annotationModel is FreeHandAnnotationModel) ||
                   (annotationModel is ScaleAnnotationModel);
        }
    }
}
