/*
 * Holds widget identifier strings as static readonly fields, each value spelled exactly like its
 * field name. Because they are readonly fields rather than const, consumers read them at run time,
 * and they cannot serve as switch case labels or attribute arguments.
 */
namespace VelnoLin.Shell.Contracts.Widgets
{
    /// <summary>
    /// Shared string keys that identify widgets; producers and consumers must use the same values.
    /// </summary>
    public static class FenterixWidgetIds
    {
        #region Public Fields

        public static readonly string MediaFrameInfo = "MediaFrameInfo";

        public static readonly string ResetBrightnessContrast = "ResetBrightnessContrast";

        /// <summary>
        /// Ids with the MediaFrameInteraction_ prefix form one group; the prefix is also part of
        /// each string value.
        /// </summary>
        public static readonly string MediaFrameInteraction_ReferenceMeasurement =
            "MediaFrameInteraction_ReferenceMeasurement";

        public static readonly string MediaFrameInteraction_FreeLineDrawing = "MediaFrameInteraction_FreeLineDrawing";

        public static readonly string MediaFrameInteraction_FreeText = "MediaFrameInteraction_FreeText";

        public static readonly string MediaFrameInteraction_DistanceMeasurement =
            "MediaFrameInteraction_DistanceMeasurement";

        public static readonly string MediaFrameInteraction_DensityMeasurement =
            "MediaFrameInteraction_DensityMeasurement";

        public static readonly string MediaFrameInteraction_Clipping3D = "MediaFrameInteraction_Clipping3D";

        public static readonly string MediaFrameInteraction_AngleMeasurement =
            "MediaFrameInteraction_AngleMeasurement";

        public static readonly string MediaFrameInteraction_BrightnessContrastAdjustment =
            "MediaFrameInteraction_BrightnessContrastAdjustment";

        /// <summary>
        /// The two rotation ids sit outside the MediaFrameInteraction_ group and differ only in
        /// their direction suffix.
        /// </summary>
        public static readonly string RotateQuarterClockwise = "RotateQuarterClockwise";

        public static readonly string RotateQuarterAntiClockwise = "RotateQuarterAntiClockwise";

        #endregion Public Fields
    }
}
