/*
 * Stores a measured angle on a labeled annotation, notifying listeners when it is set, and
 * registers that angle with the annotation mapper shared with AnnotationModel.
 */
#pragma warning disable CS1591

namespace VelnoLin.Business.MediaManagement.Annotations
{
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Tools.TypeMapping;
    using VelnoLin.Tools.Types;
    
    public class AngleMeasurementModel : LabledAnnotationModel, IAngleMeasurementModel
    {
        private double _angle;
 
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
         
        /// <see cref="IAngleMeasurementModel.Angle"/>
        public double Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                // Raised on every assignment, even when the value is unchanged.
                RaisePropertyChanged(nameof(Angle));
            }
        }

        private static void DefineMapV1()
        {
            // Version 1 is defined under a fixed type-name string on the mapper owned by
            // AnnotationModel, and only Angle is listed here.
            AnnotationModel.Mapper.DefineMap<AngleMeasurementModel>(1, "VelnoLin.Business.Model.Annotations.AngleMeasurementModel", true)
                .Prop(i => i.Angle);
        }
    }
}
