/*
 * Calibrates the annotated frame's length unit: attaching to a frame whose root raster image has
 * an auto-calibration value applies it as a physical unit, and detaching restores the old frame's
 * original unit.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <inheritdoc cref="IReferenceMeasurementModel" />
    public class ReferenceMeasurementModel : LengthMeasurementModelBase, IReferenceMeasurementModel
    {
        /// <inheritdoc />
        public LogicalUnit OriginalUnit => AnnotatedObject?.OriginalLengthUnit ?? LogicalUnit.InvalidUnit;

        /// <inheritdoc />
        public double? AutoCal => (AnnotatedObject?.MediaRoot as IRasterImageModel)?.AutoCorrection.AutoCal;

        /// <inheritdoc />
        public void Adjust(double adjustedValue)
        {
            if (AnnotatedObject is null)
                return;

            // Overwrites the frame's unit with a physical one scaled by the value, e.g. 0.25 gives
            // LengthUnit(0.25, PhysicalUnit).
            AnnotatedObject.LengthUnit = new LengthUnit(adjustedValue, LogicalUnit.PhysicalUnit);
        }

        /// <inheritdoc />
        protected override void OnAnnotatedObjectChanged(IMediaFrameModel oldAnnotatedObject, IMediaFrameModel newAnnotatedObject)
        {
            base.OnAnnotatedObjectChanged(oldAnnotatedObject, newAnnotatedObject);
            // Only on detach: resets the old frame to factor 1 in its original unit, undoing any
            // Adjust.
            if (newAnnotatedObject is null && oldAnnotatedObject is not null) oldAnnotatedObject.LengthUnit = new LengthUnit(1d, oldAnnotatedObject.OriginalLengthUnit);
            if (newAnnotatedObject is not null)
            {
                // Null when the root is not an IRasterImageModel; adjustment also skipped when
                // this measurement's unit is already physical.
                var autoCal = AutoCal;
                if (autoCal.HasValue)
                    if (LengthUnit.LogicalUnit != LogicalUnit.PhysicalUnit)
                        Adjust(autoCal.Value);
            }
        }

        [MapperInitialization()]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        ///     Defines Mapping version 1.
        /// </summary>
        private static void DefineMapV1()
        {
            // Registers version 1 without listing any properties.
            var model = Mapper.DefineMap<ReferenceMeasurementModel>(version: 1, mapIdentifier: "VelnoLin.Business.Model.Annotations.ReferenceMeasurementModel");
        }
    }
}
