/*
 * Annotation model with no members beyond AnnotationModel and its interface.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public class DensityAnnotationModel : AnnotationModel, IDensityAnnotationModel
    {
    }
}
