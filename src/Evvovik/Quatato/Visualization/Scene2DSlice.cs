using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A 2D scene that shows a slice through a volume: the projection plane, which the user can tilt by
    /// RotationAngle (degrees about the plane's U and V axes).
    /// </summary>
    public class Scene2DSlice : Scene2D
    {
        public Scene2DSlice()
        {
            RotationAngle = new Rotation(0, 0);
        }

        /// <summary>The tilt of the slice: U degrees about the plane's U axis, V degrees about its V axis.</summary>
        public virtual Rotation RotationAngle { get; set; }

        /// <summary>The number of slices that the view combines.</summary>
        public virtual uint SliceCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The projection plane tilted by RotationAngle about its centre: first about its U axis, then about its
        /// V axis.
        /// </summary>
        public OrientedPlane EffectiveSlicePlane
        {
            get
            {
                var plane = ProjectionPlane;
                var angle = RotationAngle;
                if (angle == null || (angle.U == 0 && angle.V == 0))
                {
                    return plane;
                }

                var tilt = new Matrix3D();
                tilt.Rotate(new Quaternion(plane.DirU, angle.U));
                tilt.Rotate(new Quaternion(plane.DirV, angle.V));
                return new OrientedPlane(plane.P, tilt.Transform(plane.DirU), tilt.Transform(plane.DirV));
            }
        }

        /// <summary>Asks for a new tilt; the scene takes it as its RotationAngle.</summary>
        public void RequestRotation(Rotation rotation)
        {
            RotationAngle = rotation;
        }
    }
}
