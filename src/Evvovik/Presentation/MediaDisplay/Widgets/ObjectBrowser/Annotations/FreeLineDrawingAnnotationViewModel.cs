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
    /// Annotation row for a free-hand line drawing; a drawing measures nothing, so it shows no value.
    /// </summary>
    public class FreeLineDrawingAnnotationViewModel : AnnotationViewModel
    {
        private readonly IFreeLineDrawingAnnotationModel _annotation;
        private readonly ImageSource _typeIcon;
        private readonly IFenterixUICommand _confirmColorCommand;

        internal FreeLineDrawingAnnotationViewModel(IFreeLineDrawingAnnotationModel annotation, Action removeAnnotation, Action annotationSelected)
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            _annotation.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(() => CurrentValue);
            };

            _typeIcon = new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconFreeLineDrawing.png", UriKind.Absolute));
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
            get { return string.Empty; }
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
