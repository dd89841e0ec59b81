/*
 * Presents an angle measurement annotation in the object browser and shows its angle as text with
 * two decimals and a degree sign. Selection, visibility and removal come from the base class. This
 * class adds its own icon and a command that writes the pending picked colour back to the model.
 * Any change on the model refreshes the displayed value.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class AngleMeasurementAnnotationViewModel : AnnotationViewModel
    {
        private readonly IAngleMeasurementModel _annotation;
        private readonly ImageSource _typeIcon;
        private readonly IFenterixUICommand _confirmColorCommand;

        internal AngleMeasurementAnnotationViewModel(IAngleMeasurementModel annotation, Action removeAnnotation, Action annotationSelected) 
            : base(annotation, removeAnnotation, annotationSelected)
        {
            _annotation = annotation;
            // The handler fires for every model property, not only the angle, so any change
            // re-raises CurrentValue.
            _annotation.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(() => CurrentValue);
            };

            // Absolute pack URI, so the icon must be present in the library under this path or
            // image loading fails.
            _typeIcon = new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconMeasurementAngle.png", UriKind.Absolute));
            // Picking a colour only updates PickedColor on the view model; the model's colour
            // changes only when this command runs.
            _confirmColorCommand = new FenterixUICommand(o =>
            {
                _annotation.Color = PickedColor;
            });

            // Seeds the pending colour from the model's current colour, so the picker starts on
            // the colour the annotation already has.
            PickedColor = Color;
        }

        public override ImageSource TypeIcon
        {
            get { return _typeIcon; }
        }

        public override string CurrentValue
        {
            // For example, an angle of 45.678 is shown as "45.68°".
            get {return _annotation.Angle.ToString("F2") + "°"; }
        }

        public override IFenterixUICommand ConfirmColorCommand
        {
            get { return _confirmColorCommand; }
        }

        public override bool HasDetailsContent
        {
            // Angle annotations offer no extra details panel content.
            get { return false; }
        }
    }
}
