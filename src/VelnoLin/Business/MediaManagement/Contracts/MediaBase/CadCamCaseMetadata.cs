/*
 * Mutable holder for a mesh normal-flip flag, a 3D transformation matrix and one uniform scaling
 * factor. The parameterless constructor leaves all three at their type defaults.
 */
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Types;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public class CadCamCaseMetadata
    {
        public CadCamCaseMetadata()
        {
        }

        public CadCamCaseMetadata(bool normalFlip, Matrix3D transformation, double uniformMeshScalingFactor)
        {
            this.MeshNormalsFlipped = normalFlip;
            this.Transformation = transformation;
            this.UniformMeshScalingFactor = uniformMeshScalingFactor;
        }

        public bool MeshNormalsFlipped { get; set; }

        public Matrix3D Transformation { get; set; }

        public double UniformMeshScalingFactor { get; set; }
    }
}
