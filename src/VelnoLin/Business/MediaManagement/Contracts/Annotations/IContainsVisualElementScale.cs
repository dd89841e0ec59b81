/*
 * Settable scale factor for an annotation's visual elements, shared by mirroring and orientation
 * annotations.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IContainsVisualElementScale
    {
        double VisualElementScale { get; set; }
    }
}
