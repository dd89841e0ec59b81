/*
 * Annotation tied to media anchors and a rotation, combining the colored-line, color and thickness
 * contracts. Its anchors live in an IBulkChangeCapableList rather than a plain list, and the
 * settable Rotation is what extension code reads to build a normalized source anchor.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IAnchoredAnnotationModel : IColoredLineAnnotationModel, IContainsColor, IContainsThickness
    {
        IBulkChangeCapableList<MediaAnchor> MediaAnchors { get; }

        /// <summary>
        /// Create a source anchor <see cref="MediaAnchorExtensions.CreateSourceAnchorNormalized(IAnchoredAnnotationModel, VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel)" /> from a rotation <see cref="VelnoLin.Tools.Extensions.Media.OrientedRectangleExtensions.CreateNormalizedSourceRotation" />.
        /// </summary>
        Rotation Rotation { get; set; }
    }
}
