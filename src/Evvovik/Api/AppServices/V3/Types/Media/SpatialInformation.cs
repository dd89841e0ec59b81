namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Reference points of a volume in 3D.
    /// </summary>
    public class SpatialInformation
    {
        public Vector3D RotationCenter { get; set; }

        public Vector3D IncisalPoint { get; set; }

        public Vector3D Origin { get; set; }
    }
}
