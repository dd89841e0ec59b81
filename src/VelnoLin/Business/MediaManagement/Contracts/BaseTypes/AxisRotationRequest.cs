namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// A request to rotate by an angle about one axis of a surface.
    /// </summary>
    public class AxisRotationRequest
    {
        public AxisRotationRequest(RotationAxis axis, double angle)
        {
            Axis = axis;
            Angle = angle;
        }

        public RotationAxis Axis { get; }

        public double Angle { get; }
    }
}
