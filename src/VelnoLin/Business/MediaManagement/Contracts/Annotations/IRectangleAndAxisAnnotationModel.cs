using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Rectangle with axes; the axes have their own color and thickness.
    /// </summary>
    public interface IRectangleAndAxisAnnotationModel : IRectangleAnnotationModel, IColoredLineAnnotationModel
    {
        Color AxisColor { get; set; }
        double AxisThickness { get; set; }

        /// <summary>
        /// Property hast to be overridden to handle annotations only on one (normal) or multiple (all three) axis.
        /// </summary>
        double AxisMovementAlongNormal { get; set; }

        /// <summary>
        /// Set by UpdateAxisPosition from the centers of the two perpendicular planes.
        /// </summary>
        Point3D AxisPosition { get; set; }

        // Get the axis position from a container point and the intersection points of the planes of all three axis.
        void UpdateAxisPosition(Point3D CenterOfFirstPerpendicularPlane, Point3D CenterOfSecondPerpendicularPlane, Vector3D normalOfSecondPlane);

        /// <summary>
        /// Changes only how the rectangle is drawn.
        /// </summary>
        void HighlightRectangle(bool highlight);
    }
}
