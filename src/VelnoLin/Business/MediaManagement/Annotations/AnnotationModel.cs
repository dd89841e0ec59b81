/*
 * Base model for an annotation attached to a media frame, holding selection, focus and hidden
 * flags, the annotated frame and an identifier. It owns the static GenericTypeMapper that
 * AngleMeasurementModel also defines its map on. A frame is attached through AssociateWith or the
 * internal Host setter, and a real change runs OnAnnotatedObjectChanged before PropertyChanged
 * fires. Only IsSelected and IsHidden go into the version 1 map.
 */
namespace VelnoLin.Business.MediaManagement.Annotations
{
    using System;
    using System.ComponentModel;

    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools.TypeMapping;
    using VelnoLin.Tools.Types;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;

    public class AnnotationModel : NotifyPropertyChangedBase, IAnnotationModel, IAnnotationModelInternal
    {
        [MapperInitialization]
        static void InitializeMapper() {
            DefineMapV1();
        }
        /// <summary>
        /// One static instance per process, so maps defined by this class and by
        /// AngleMeasurementModel live in the same mapper.
        /// </summary>
        [Mapper]
        public static GenericTypeMapper Mapper
        {
            get;
        } = new GenericTypeMapper();
        private bool _isHidden;
        private bool _isSelected;
        private bool _isFocused;
        private IMediaFrameModel _annotatedObject;
        private Guid _annotationModelID;
        public AnnotationModel()
            :base()
        {
            _isHidden = false;
        }
        /// <summary>
        /// Setting the identifier raises no change notification, and it is not part of the version
        /// 1 map.
        /// </summary>
        public Guid Guid
        {
            get => _annotationModelID;
            set => _annotationModelID = value;
        }

        public IMediaFrameModel AnnotatedObject
        {
            get => _annotatedObject;
            private set
            {
                // Interface operands compare by reference, so reassigning the same frame fires
                // neither the hook nor PropertyChanged.
                if (_annotatedObject == value)
                {
                    return;
                }

                // The previous frame is passed to the hook, and it is null on first attachment.
                var oldAnnotatedObject = _annotatedObject;

                _annotatedObject = value;
                // The hook runs before PropertyChanged, so subscribers see any state the override
                // updated.
                OnAnnotatedObjectChanged(oldAnnotatedObject, _annotatedObject);

                RaisePropertyChanged(nameof(AnnotatedObject));
            }
        }


        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Unlike IsFocused and IsHidden, this setter raises the event even when the value
                // is unchanged.
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsFocused
        {
            get => _isFocused;
            set => CompareSetRaiseProperty(ref _isFocused, value, () => IsFocused);
        }

        public bool IsHidden
        {
            get => _isHidden;
            set => CompareSetRaiseProperty(ref _isHidden, value, () => IsHidden);
        }

        /// <summary>
        /// A frame restoring its annotations associates each one through this setter.
        /// </summary>
        IMediaFrameModel IAnnotationModelInternal.Host
        {
            set => AssociateWith(value);
        }

        public void AssociateWith(IMediaFrameModel annotatedObject)
        {
            // Passing null always detaches. A non-null frame is accepted only while none is
            // attached, so passing the current frame again also throws, and moving to another
            // frame needs a null call first.
            if (AnnotatedObject != null && annotatedObject != null)
            {
                throw new Tools.Exceptions.FenterixInvalidArgumentException(
                    "Annotation is already associated with another frame, cannot add it!");
            }

            AnnotatedObject = annotatedObject;
        }

        public virtual void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue)
        {
            
        }
        /// <summary>
        /// Empty by default and called only from the AnnotatedObject setter after the field is
        /// updated.
        /// </summary>
        protected virtual void OnAnnotatedObjectChanged(IMediaFrameModel oldAnnotatedObject,
            IMediaFrameModel newAnnotatedObject)
        {
        }

        #region Events

        /// <summary>
        /// Virtual so that derived types can change how subscriptions to PropertyChanged are made
        /// and removed.
        /// </summary>
        public virtual void AddEventHandler(PropertyChangedEventHandler eventHandler)
        {
            PropertyChanged += eventHandler;
        }

        public virtual void RemoveEventHandler(PropertyChangedEventHandler eventHandler)
        {
            PropertyChanged -= eventHandler;
        }

        #endregion Events

        #region mapping

        /// <summary>
        /// Defines the map v1.
        /// </summary>
        private static void DefineMapV1()
        {
            // Version 1 is defined under a fixed type-name string, and Guid, IsFocused and
            // AnnotatedObject are left out of it.
            Mapper.DefineMap<AnnotationModel>(1, "VelnoLin.Business.Model.Annotations.AnnotationModel", true)
                .Prop(i => i.IsSelected)
                .Prop(i => i.IsHidden);
        }

        #endregion mapping  
    }
}
