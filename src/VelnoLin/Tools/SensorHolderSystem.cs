namespace VelnoLin.Tools
{
    /// <summary>
    /// place where sensor is mounted on handpiece
    /// </summary>
    public enum SensorHolderSystem
    {
        /// <summary>
        /// Has no converter, so it serializes as a number and adding members in front shifts
        /// existing values.
        /// </summary>
        XiosXg, AimRight
    }
    
}
