/*
 * Holds what an annotation label shows: an optional 3D position, the label text and a unit text,
 * each raising a property-change notification when set.
 */
namespace VelnoLin.Business.MediaManagement.Annotations
{
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Tools.Types;

    using System.Windows.Media.Media3D;

    public class AnnotationLabelModel : NotifyPropertyChangedBase, IAnnotationLabelModel
    {
        #region Fields

        /// <summary>
        /// Nullable, so a label can exist with no position assigned; the property name passed to
        /// RaisePropertyChanged must match the property spelled exactly as it is.
        /// </summary>
        private Point3D? _relativePostion;
        private string _text;
        private string _unitText;
        #endregion Fields

        #region Properties

        public Point3D? RelativePostion
        {
            get => _relativePostion;
            set
            {
                _relativePostion = value;
                // There is no equality check, so assigning the same value still raises the event;
                // the same holds for Text and UnitText.
                RaisePropertyChanged(nameof(RelativePostion));
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        public string UnitText
        {
            get => _unitText;
            set
            {
                _unitText = value;
                RaisePropertyChanged(nameof(UnitText));
            }
        }

        #endregion Properties
    }
}
