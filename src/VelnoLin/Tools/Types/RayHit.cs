 

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// the state of a ray hit: the ray origin, its direction and the distance to the hit
    /// </summary>
    public class RayHit
    {
        /// <summary>
        /// Point3D and Vector3D are structs, so the fields hold their own copies; readonly means
        /// every value is fixed once the constructor has run.
        /// </summary>
        private readonly System.Windows.Media.Media3D.Point3D _rayOrigin;
        private readonly System.Windows.Media.Media3D.Vector3D _rayDir;
        private readonly double _distanceToHit;

        /// <summary>
        /// the state of a ray hit: the ray origin, its direction and the distance to the hit
        /// </summary>
        public RayHit(System.Windows.Media.Media3D.Point3D rayOrigin, System.Windows.Media.Media3D.Vector3D direction, double distanceToHit)
        {
            _rayOrigin = rayOrigin;
            // Direction is stored as given, with no normalizing, so DistanceToHit counts in units
            // of this vector's length.
            _rayDir = direction;
            _distanceToHit = distanceToHit;
        }

        /// <summary>
        /// the ray origin
        /// </summary>
        public System.Windows.Media.Media3D.Point3D RayOrigin => _rayOrigin;
        /// <summary>
        /// the ray direction
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D RayDir => _rayDir;

        /// <summary>
        /// the distance to the ray hit
        /// </summary>
        public double DistanceToHit => _distanceToHit;
    }
}
