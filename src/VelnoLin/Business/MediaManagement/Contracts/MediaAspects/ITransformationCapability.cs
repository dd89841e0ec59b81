/*
 * Aspect exposing a current 3D matrix, a method to set it, and a check whether a given matrix is
 * accepted.
 */
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    public interface ITransformationCapability
    {
        Matrix3D Transformation { get; }
        void SetTransform(Matrix3D transformation);
        bool CanTransform(Matrix3D transformation);
    }
}
