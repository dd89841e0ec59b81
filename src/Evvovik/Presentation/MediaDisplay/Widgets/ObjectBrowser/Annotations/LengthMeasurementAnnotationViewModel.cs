using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Extensions;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    /// <summary>
    /// Annotation row for a length measurement: the length with two decimals and the unit of its frame. A reference
    /// measurement's row is the same but for its icon.
    /// </summary>
    public class LengthMeasurementAnnotationViewModel : AnnotationViewModel
    {
        private readonly ILengthMeasurementModelBase _annotation;
        private readonly ImageSource _typeIcon;
        private readonly IFenterixUICommand _confirmColorCommand;

        internal LengthMeasurementAnnotationViewModel(ILengthMeasurementModel annotation, Action removeAnnotation, Action annotationSelected)
            : this(annotation, "IconMeasurementLength.png", removeAnnotation, annotationSelected)
        {
        }

        protected LengthMeasurementAnnotationViewModel(ILengthMeasurementModelBase annotation, string iconName, Action removeAnnotation, Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            _annotation.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(() => CurrentValue);
            };

            _typeIcon = new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/" + iconName, UriKind.Absolute));
            // As for the angle: the picked colour reaches the model only when confirmed.
            _confirmColorCommand = new FenterixUICommand(o =>
            {
                _annotation.Color = PickedColor;
            });

            PickedColor = Color;
        }

        public override ImageSource TypeIcon
        {
            get { return _typeIcon; }
        }

        public override string CurrentValue
        {
            get { return (_annotation.Length * (_annotation.LengthUnit?.MappingFactor ?? 1)).ToString("F2") + " " + _annotation.LengthUnit?.LogicalUnit.ToDisplayText(); }
        }

        public override IFenterixUICommand ConfirmColorCommand
        {
            get { return _confirmColorCommand; }
        }

        public override bool HasDetailsContent
        {
            get { return false; }
        }
    }
}
