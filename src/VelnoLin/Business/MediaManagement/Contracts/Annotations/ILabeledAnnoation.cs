/*
 * Anchored annotation that adds a settable 3D text position.
 */
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface ILabeledAnnoation : IAnchoredAnnotationModel
    {
        Point3D TextPosition { get; set; }        
    }
}
