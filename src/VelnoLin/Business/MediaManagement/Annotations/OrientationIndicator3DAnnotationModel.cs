using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Added to each new frame of its kind by the media frame factory; its only own state is the
    /// scale at which it is drawn.
    /// </summary>
    public class OrientationIndicator3DAnnotationModel : AnnotationModel, IOrientationIndicator3DAnnotationModel
    {
        private double _visualElementScale;

        public OrientationIndicator3DAnnotationModel()
        {
            _visualElementScale = 1.0;
        }

        public double VisualElementScale
        {
            get => _visualElementScale;
            set => CompareSetRaiseProperty(ref _visualElementScale, value, () => VisualElementScale);
        }
    }
}
