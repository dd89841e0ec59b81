namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The state of a dragging or rotating interaction in which a scene is asked to move its region of interest
    /// or to rotate.
    /// </summary>
    public enum InteractionStateEnum
    {
        Starting,
        Moving,
        Rotating,
        Finishing
    }

    /// <summary>
    /// The axes of a rotation about the scene's own axes.
    /// </summary>
    public enum RotAxis
    {
        X,
        Y,
        Z
    }

    /// <summary>
    /// A step of a rotation about one of the scene's axes, by an angle, in the state of the rotating interaction.
    /// </summary>
    public class AxisRotation
    {
        public AxisRotation(RotAxis rotationAxis, double angle, InteractionStateEnum rotationState)
        {
            RotationAxis = rotationAxis;
            Angle = angle;
            RotationState = rotationState;
        }

        public RotAxis RotationAxis { get; }

        public double Angle { get; }

        public InteractionStateEnum RotationState { get; }
    }
}
