/*
 * Holds a mesh transform as translation, rotation and scale, and reports a fixed type identifier
 * through IVersionableConfiguration.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using System.Windows.Media.Media3D;

namespace Evvovik.MediaStorage.Configuration
{
    public class MeshModelConfiguration : IVersionableConfiguration
    {
        public MeshModelConfiguration()
        {
            // Starts as zero translation, default (identity) quaternion and unit scale, so a new
            // configuration describes no transform at all.
            Translation = new Vector3D();
            Rotation = new Quaternion();
            Scale = new Vector3D(1, 1, 1);
        }

        public Vector3D Translation { get; set; }
        public Quaternion Rotation { get; set; }
        public Vector3D Scale { get; set; }

        public string TypeIdentifier
        {
            get { return "MeshModelConfiguration"; }
        }
    }
}
