/*
 * Holds three optional 3D vectors for the spatial setup of a volume: a rotation center, an incisal
 * point and an origin. Each stays null until set, and no code here checks or relates the values.
 */
namespace VelnoLin.Business.MediaManagement.Acquisition
{
    using System.Windows.Media.Media3D;
    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

    public class SpatialInformation : ISpatialInformation
    {
        private Vector3D? rotationCenter;
        private Vector3D? incisalPoint;
        private Vector3D? origin;

        public Vector3D? RotationCenter
        {
            get { return rotationCenter; }
            set { rotationCenter = value; }
        }

        public Vector3D? IncisalPoint
        {
            get { return incisalPoint; }
            set { incisalPoint = value; }
        }

        public Vector3D? Origin
        {
            get { return origin; }
            set { origin = value; }
        }
    }
}
