using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Annotation tied to one media frame, with selection, focus and hide state.
    /// </summary>
    public interface IAnnotationModel : INotifyPropertyChanged
    {
        IMediaFrameModel AnnotatedObject { get; }

        /// <summary>
        /// <Remarks>
        /// When this property is set to false from the outside, selection has to be communicated to the outside explicitly.
        /// </Remarks>
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// <Remarks>
        /// When this property is set to false from the outside, focus has to be communicated to the outside explicitly.
        /// </Remarks>
        /// </summary>
        bool IsFocused { get; set; }
        
        /// <summary>
        /// Hidden annotations stay in the host's list; only their display changes.
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Binds the annotation to the frame it marks.
        /// </summary>
        void AssociateWith(IMediaFrameModel annotatedObject);

        /// <summary>
        /// Gives the old and the new root so the annotation can move its handlers and references.
        /// </summary>
        void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue);

        /// <summary>
        /// Attach and detach change handlers through these methods.
        /// </summary>
        void AddEventHandler(PropertyChangedEventHandler eventHandler);
        void RemoveEventHandler(PropertyChangedEventHandler eventHandler);
    }
}
