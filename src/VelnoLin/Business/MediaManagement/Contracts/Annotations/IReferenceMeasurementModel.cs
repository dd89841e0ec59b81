namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Reference length used to calibrate other measurements.
    /// </summary>
    public interface IReferenceMeasurementModel : ILengthMeasurementModelBase
    {
        LogicalUnit OriginalUnit { get; }
        /// <summary>
        /// Null when no automatic calibration is known.
        /// </summary>
        double? AutoCal { get; }

        /// <summary>
        /// Sets the measured length to the value the user enters.
        /// </summary>
        void Adjust(double adjustedValue);
    }

    /// <summary>
    /// Numbers are stored values; keep them unchanged.
    /// </summary>
    public enum LogicalUnit
    {
        Pixel = 0,
        MillimeterRef = 1, ///< 1 mm have actually been measured
        MillimeterStar = 2, ///< 1 displayed mm should correspond to 1 mm in reality, should actually never happen
        Micrometer = 3, ///< the pixel size of the image is known
        PhysicalUnit = 4, ///< calibrated against a reference measurement
        MESO = 5, ///< millimeter of a volume, taken from its voxel size
        InvalidUnit = -1 ///< no frame to take the unit from
    };
}
