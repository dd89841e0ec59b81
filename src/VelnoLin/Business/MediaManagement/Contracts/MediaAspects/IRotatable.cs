namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    /// <summary>
    /// Rotation in degrees, either set absolutely or added, with optional accommodation.
    /// </summary>
    public interface IRotatable
    {
        double Rotation { get; }

        bool AccomodateRotation { get; set; }

        double? AccomodatedRotation { get; }

        /// <summary>
        /// Clears <see cref="AccomodatedRotation"/>.
        /// </summary>
        /// <remarks>Models can use an internal timer to delay the apply.</remarks>
        void SetRotationAngle(double degrees);

        bool CanSetRotationAngle(double degrees);

        /// <summary>
        /// Applies a device rotation to the dcsMediaFrame. This will not clear any previous accommodation.
        /// </summary>
        /// <remarks>Models can use an internal timer to delay the apply.</remarks>
        void RotateByAngle(double degrees);

        /// <summary>
        /// Rotates the media frame only, unlike RotateByAngle.
        /// </summary>
        void RotateMediaFrameByAngle(double degrees);

        bool CanRotateByAngle(double degrees);
    }
}
