using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Specifies a common contract for projections that are based on a single plane, i.e., are slice based.
    /// </summary>
    public interface IMediaFrameVolSliceProjection : IMediaFrameVolProjection
    {
        /// <summary>
        /// Gets or sets the slice.
        /// </summary>
        OrientedRectangle Slice { get; set; }

        /// <summary>
        /// Gets the effective slice.
        /// </summary>
        OrientedRectangle EffectiveSlice { get; set; }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        Tools.Extensions.Rotation Rotation { get; set; }

        /// <summary>
        /// Gets or sets the rotation range.
        /// </summary>
        RotationRange RotationRange { get; set; }

        /// <summary>
        /// Gets or sets the slice number.
        /// </summary>
        uint SliceCount { get; set; }

        /// <summary>
        /// Transforms x,y-Pt in projection content to patient coordinate
        /// z is output z of volume-frontal-view coordinates.
        /// </summary>
        /// <param name="projectionCoord">x,y are positions of score on screen z is output z of volume-frontal-view</param>
        /// <returns>volume coordinates with X is x-position, Y is output z of volume-frontal-view, Z is y-position</returns>
        Point3D ProjectionToPatient(Point3D projectionCoord);

        /// <summary>
        /// Transforms volume coordinate into x,y,z-Pt in projection content.
        /// </summary>
        /// <param name="patientCoord">volume coordinates with X is x-position, Y is output z of volume-frontal-view, Z is y-position</param>
        /// <returns>x,y are positions of score on screen z is output z of volume-frontal-view</returns>
        Point3D PatientToProjection(Point3D patientCoord);
    }
}
