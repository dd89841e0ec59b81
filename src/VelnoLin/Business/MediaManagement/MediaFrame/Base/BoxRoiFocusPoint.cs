/*
 * A focus point tied to a box-shaped region of interest, holding a world position and the matching
 * position in the box's own coordinates. Each change method returns a new instance instead of
 * altering this one, converting between the two spaces through the box's RoiToWorld and WorldToRoi
 * so both positions stay consistent.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public partial class BoxRoiFocusPoint : FenterixFocusPoint, IBoxRoiFocusPoint, IFenterixFocusPoint, INotifyPropertyChanged
    {
        [MapperInitialization]
        private static void InitializeMapper()
        {
            MetaDataMapper.DefineMap<BoxRoiFocusPoint>(1, "VelnoLin.Business.MediaManagement.MediaFrame.Base.BoxRoiFocusPoint", false);
        }

        public BoxRoiFocusPoint(Point3D position, Point3D roiPosition, RegionOfInterest roi)
        {
            Initialize(position, roiPosition, roi);
        }

        /// <summary>
        /// A focus point in the middle of the default box.
        /// </summary>
        public BoxRoiFocusPoint()
            : this(CreateDefaultBoxRoi())
        {
        }

        /// <summary>
        /// A focus point in the middle of the given box.
        /// </summary>
        public BoxRoiFocusPoint(BoxRoi roi)
            : this(roi.RoiToWorld(BoxCenter(roi.Box)), BoxCenter(roi.Box), roi)
        {
        }

        /// <summary>
        /// Min corner plus half the size on each axis; for the default box (-100,-100,-100, size
        /// 200) this gives (0,0,0).
        /// </summary>
        private static Point3D BoxCenter(Rect3D box) => new Point3D(box.X + box.SizeX / 2, box.Y + box.SizeY / 2, box.Z + box.SizeZ / 2);

        /// <summary>
        /// Yields null when the stored region is not a BoxRoi.
        /// </summary>
        public new BoxRoi Roi => base.Roi as BoxRoi;

        IBoxRoiFocusPoint IBoxRoiFocusPoint.ChangePosition(Point3D position) => (IBoxRoiFocusPoint)ChangePosition(position);

        public override IFenterixFocusPoint ChangePosition(Point3D position)
        {
            // Derives the box-space position from the new world position; the region itself is
            // kept unchanged.
            Point3D roiPosition = Roi.WorldToRoi(position);

            return new BoxRoiFocusPoint(position, roiPosition, Roi);
        }

        public IBoxRoiFocusPoint ChangeRoiPosition(Point3D roiPosition) => new BoxRoiFocusPoint(Roi.RoiToWorld(roiPosition), roiPosition, Roi);

        public IBoxRoiFocusPoint ChangeRegionOfInterest(Rect3D box, Pose3D viewTransformation = null)
        {
            var newRoi = new BoxRoi(box);
            if (viewTransformation != null)
            {
                var transform = viewTransformation.ToMatrix();
                // The view pose is inverted before being set as the box transform; without a pose
                // the new box keeps its default transform.
                transform.Invert();
                newRoi.SetCurrentTransform(transform);
            }
            // The previous position is dropped, and the new point sits at the new box's centre.
            return new BoxRoiFocusPoint(newRoi);
        }

        /// <summary>
        /// The new instance receives the same Roi object, not a copy of it.
        /// </summary>
        public override IFenterixFocusPoint Clone() => new BoxRoiFocusPoint(Position, RoiPosition, Roi);

        private static BoxRoi CreateDefaultBoxRoi()
        {
            return new BoxRoi(new Rect3D(-100, -100, -100, 200, 200, 200));
        }
    }
}
