using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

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

        /// <summary>
        /// The frame's LengthUnit is this measurement's: a change of it is told as a change of LengthUnit.
        /// </summary>
        protected override void OnAnnotatedObjectChanged(IMediaFrameModel oldAnnotatedObject, IMediaFrameModel newAnnotatedObject)
        {
            base.OnAnnotatedObjectChanged(oldAnnotatedObject, newAnnotatedObject);
            if (oldAnnotatedObject is INotifyPropertyChanged oldFrame)
                oldFrame.PropertyChanged -= OnFramePropertyChanged;
            if (newAnnotatedObject is INotifyPropertyChanged newFrame)
                newFrame.PropertyChanged += OnFramePropertyChanged;
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LengthUnit))
                RaisePropertyChanged(nameof(LengthUnit));
        }
    }
}
