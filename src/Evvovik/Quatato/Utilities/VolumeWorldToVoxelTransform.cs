/*
 * Builds a matrix that maps voxel coordinates to world coordinates, and its inverse, once in the
 * constructor; the methods only apply one of the two.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    public class VolumeWorldToVoxelTransform
    {
        private Matrix3D m_WorldToVoxel;
        private Matrix3D m_VoxelToWorld;

        public VolumeWorldToVoxelTransform(Matrix3D modelToWorld, Size3D dimension, Size3D voxelSize)
        {            
            // Starts from the default identity matrix; the order is center, then scale, then
            // model-to-world. E.g. x dimension 100 with voxel size 0.5: voxel 50 becomes 0 (the
            // model origin) and voxel 0 becomes -50, then -25.
            m_VoxelToWorld.Translate(-0.5 * (Vector3D) dimension); // Center model first (so that modelToWorld relates to center)
            m_VoxelToWorld.Scale((Vector3D) voxelSize);            // Scale to voxel dimension
            m_VoxelToWorld.Append(modelToWorld);                   // Apply model to world transform
            // Assignment copies the struct, so inverting it leaves m_VoxelToWorld intact; a
            // singular matrix, such as one from a zero voxel size, makes Invert throw.
            m_WorldToVoxel = m_VoxelToWorld;
            m_WorldToVoxel.Invert();
        }

        public Point3D WorldToVoxel(Point3D worldPos)
        {
            return m_WorldToVoxel.Transform(worldPos);
        }

        public Vector3D WorldToVoxel(Vector3D worldVector)
        {
            // Vector overloads ignore the translation, so only the scale and rotation act on
            // directions.
            return m_WorldToVoxel.Transform(worldVector);
        }

        public Point3D VoxelToWorld(Point3D voxelPos)
        {
            return m_VoxelToWorld.Transform(voxelPos);
        }

        public Vector3D VoxelToWorld(Vector3D voxelVector)
        {
            return m_VoxelToWorld.Transform(voxelVector);
        }
    }
}
