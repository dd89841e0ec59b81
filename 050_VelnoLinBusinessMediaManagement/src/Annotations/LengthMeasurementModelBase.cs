using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Base of the length measurements: the measured length, in the length unit of the frame the
    /// measurement is placed on (null while it is on none).
    /// </summary>
    public abstract class LengthMeasurementModelBase : LabledAnnotationModel, ILengthMeasurementModelBase
    {
        private double _length;

        public double Length
        {
            get => _length;
            set => CompareSetRaiseProperty(ref _length, value, () => Length);
        }

        public LengthUnit LengthUnit => AnnotatedObject?.LengthUnit;
    }
}
