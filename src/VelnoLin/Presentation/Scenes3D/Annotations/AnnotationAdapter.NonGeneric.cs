/*
 * Mirrors an annotation model's state onto a rendered counterpart through a property-change
 * listener. When the annotation is not null, the constructor subscribes to the IsHidden,
 * IsSelected and IsFocused properties and routes them to SetVisibility, SetSelected and
 * FocusAnnotation, which derived adapters supply. Deactivate runs the derived cleanup first and
 * then detaches the listener from the annotation.
 */
namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using System;

    public abstract class AnnotationAdapter : IAnnotationAdapter
    {
        protected AnnotationAdapter(IAnnotationModel annotation, INotifyPropertyChangedListener listener)
        {
            Annotation = annotation;
            Listener = listener;
            AttachChangeListener();
        }

        public Guid Guid
        {
            get;
            set;
        }

        public IAnnotationModel Annotation
        {
            get;
            private set;
        }

        public INotifyPropertyChangedListener Listener
        {
            get;
            private set;
        }

        public virtual void FocusAnnotation()
        {
        }

        public void Deactivate()
        {
            // Derived cleanup runs while the listener is still attached; the detach happens
            // afterwards.
            OnDeactivateOverride();

            Annotation?.InvokeOnInstanceIfNotNull(annotation =>
            {
                Listener.Detach(Annotation);
            });
        }

        public virtual void OnDeactivateOverride()
        {
        }

        public abstract void SetVisibility(bool visibility);

        public abstract void SetSelected(bool isSelected);

        private void AttachChangeListener()
        {
            Annotation?.InvokeOnInstanceIfNotNull(annotation =>
            {
                // Visibility is the inverse of IsHidden, so a hidden annotation reaches
                // SetVisibility as false.
                Listener.Attach(annotation, x => x.IsHidden, ()
                    => SetVisibility(!annotation.IsHidden));
                Listener.Attach(annotation, x => x.IsSelected, ()
                    => SetSelected(annotation.IsSelected));
                // The default FocusAnnotation does nothing, so focus changes have no effect unless
                // a derived adapter overrides it.
                Listener.Attach(annotation, x => x.IsFocused, FocusAnnotation);
            });
        }
    }
}
