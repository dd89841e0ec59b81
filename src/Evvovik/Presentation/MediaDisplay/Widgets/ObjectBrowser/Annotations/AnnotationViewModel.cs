/*
 * Base view model for one anchored annotation row; it wraps the model and forwards visibility,
 * colour and selection to it. Every property change on the model runs UpdateViewState, which
 * re-raises the bound properties, and then refreshes the details visibility; subclasses can
 * override UpdateViewState to add their own notifications. Removal and the selection notice are
 * delegated to callbacks supplied by the creator, which the factory uses to deselect the other
 * annotations.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public abstract class AnnotationViewModel : ViewModelBase
    {
        private readonly IAnchoredAnnotationModel _annotation;
        private readonly Action _annotationSelected;
        /// <summary>
        /// Pending colour kept only in the view model; it reaches the model only when a subclass's
        /// ConfirmColorCommand applies it, and setting it raises no change notification.
        /// </summary>
        private Color _pickedColor;

        protected AnnotationViewModel(IAnchoredAnnotationModel annotation, Action removeAnnotation, Action annotationSelected)
        {
            _annotation = annotation;
            _annotationSelected = annotationSelected;
            _annotation.PropertyChanged += (s, e) =>
            {
                UpdateViewState(e.PropertyName);
                RaisePropertyChanged(() => DetailsViewVisibility);
            };
            RemoveCommand = new FenterixUICommand(o => removeAnnotation());
            // Goes through the IsSelected setter, so focusing also sets the model's focus flag and
            // runs the selection callback.
            BringIntoFocusCommand = new FenterixUICommand(o => IsSelected = true);
        }

        public abstract ImageSource TypeIcon { get; }
        public abstract string CurrentValue { get; }

        public bool IsVisible
        {
            get { return !_annotation.IsHidden; }
            // Visibility is stored on the model as the inverse IsHidden flag.
            set { _annotation.IsHidden = !value; }
        }

        public Color Color
        {
            get { return _annotation.Color; }
        }

        public Color PickedColor
        {
            get { return _pickedColor; }
            set { _pickedColor = value; }
        }

        public abstract IFenterixUICommand ConfirmColorCommand { get; }
        public IFenterixUICommand RemoveCommand { get; private set; }
        public IFenterixUICommand BringIntoFocusCommand { get; private set; }

        public Visibility DetailsViewVisibility
        {
            get {
                // The details panel is shown only while the annotation is selected.
                if (!IsSelected)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public bool IsSelected
        {
            get { return _annotation.IsSelected; }
            set
            {
                // Selection and focus always move together; the selection callback runs only when
                // selecting, not when deselecting.
                _annotation.IsSelected = value;
                _annotation.IsFocused = value;
                if (value)
                    _annotationSelected();
                // Raised here directly, in addition to whatever the model's own change event
                // triggers through UpdateViewState.
                RaisePropertyChanged(() => IsSelected);
                RaisePropertyChanged(() => DetailsViewVisibility);
            }
        }

        public abstract bool HasDetailsContent { get; }

        /// <summary>
        /// The base ignores propertyName and raises all four properties on any model change;
        /// overrides receive the name to refine this.
        /// </summary>
        protected virtual void UpdateViewState(string propertyName)
        {
            RaisePropertyChanged(() => IsVisible);
            RaisePropertyChanged(() => CurrentValue);
            RaisePropertyChanged(() => Color);
            RaisePropertyChanged(() => IsSelected);
        }
    }
}
