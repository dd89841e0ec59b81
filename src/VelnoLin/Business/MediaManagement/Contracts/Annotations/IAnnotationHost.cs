/*
 * Holds annotations behind a read-only list. Callers change it only through AddAnnotation and
 * RemoveAnnotation; CanAddAnnotation lets them test first, and removal reports its outcome as a
 * bool.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IAnnotationHost
    {
        IFenterixReadOnlyList<IAnnotationModel> Annotations { get; }
        void AddAnnotation(IAnnotationModel annotationModel);
        bool CanAddAnnotation(IAnnotationModel annotationModel);
        bool RemoveAnnotation(IAnnotationModel annotationModel);
    }
}
