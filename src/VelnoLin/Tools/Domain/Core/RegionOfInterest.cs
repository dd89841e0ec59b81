/*
 * Serves as the base for regions that live in their own coordinate space, placed in the world by a
 * Transformation whose final matrix maps region coordinates to world coordinates. Subclasses
 * supply the size, the containment test and the corners. This class converts points both ways, and
 * the inverse direction fails softly when the matrix is singular. All subclasses share one static
 * mapper. Version 2 of this base map stores the transform as its final matrix.
 */
using VelnoLin.Tools.TypeMapping;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    public abstract class RegionOfInterest : ITransformable
    {
        public abstract double RoiRadius { get; }

        private Transformation _currentTransform;
        public Transformation CurrentTransform
        {
            get { return _currentTransform; }
            protected set { _currentTransform = value; }
        }

        public abstract bool IsRoiPointInside(Point3D roiPosition);

        /// <summary>
        /// Reading MetaDataMapper, even through a subclass, runs this first, so the mapper exists
        /// before any InitializeMapper registers with it.
        /// </summary>
        static RegionOfInterest()
        {
            MetaDataMapper = new GenericTypeMapper();
        }
        [Mapper]
        public static GenericTypeMapper MetaDataMapper { get; private set; }

        public virtual Point3D RoiToWorld(Point3D roiCoord)
        {
            return CurrentTransform.GetFinalMatrix().Transform(roiCoord);
        }

        public virtual bool TryWorldToRoi(Point3D worldCoord, out Point3D roiCoord)
        {
            Matrix3D invRoiMat;
            Matrix3D worldToRoiTrans = this.CurrentTransform.GetFinalMatrix();
            // A singular matrix, such as one that scales an axis by 0, has no inverse, so the
            // method reports false with the origin as output.
            if (!worldToRoiTrans.HasInverse)
            {
                roiCoord = new Point3D(0,0,0);
                return false;
            }
            else
            {
                // Matrix3D is a struct, so Invert below changes only this copy and not the
                // transform's own matrix.
                invRoiMat = worldToRoiTrans;
            }
            invRoiMat.Invert();
            roiCoord = invRoiMat.Transform(worldCoord);
            return true;
        }

        /// <summary>
        /// Throwing counterpart of TryWorldToRoi, for callers that treat a singular transform as an
        /// error.
        /// </summary>
        public virtual Point3D WorldToRoi(Point3D worldCoord)
        {
            Point3D roiCoord;
            if (!this.TryWorldToRoi(worldCoord, out roiCoord))
            {
                throw new InvalidOperationException("Could not convert worldCoords " + worldCoord.ToString() + " to ROI coordinates. RoiType: " + this.GetType());
            }

            return roiCoord;
        }


        public abstract IEnumerable<Point3D> GetCornerPoints();

        public virtual void SetCurrentTransform(Matrix3D transformation)
        {
            // Only Matrix is set on the existing Transformation object, so every holder of that
            // same instance sees the change.
            this.CurrentTransform.Matrix = transformation;
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            MetaDataMapper.DefineMap<RegionOfInterest>(1, "VelnoLin.Tools.Domain.Core.RegionOfInterest");
            // ActionFrom writes the final matrix under the CurrentTransform key. ActionTo reads it
            // back as a Matrix3D and installs a new Transformation that holds it as Matrix.
            MetaDataMapper.DefineMap<RegionOfInterest>(2, "VelnoLin.Tools.Domain.Core.RegionOfInterest")
                .ActionFrom((roi, meta) => { meta.SetValue(nameof(roi.CurrentTransform), "VelnoLin.Tools.Domain.Core.RegionOfInterest", 2, roi.CurrentTransform.GetFinalMatrix().Map()); })
                .ActionTo((meta, roi) => { var matrix = meta.GetValue<Matrix3D>(nameof(roi.CurrentTransform), null); roi.CurrentTransform = new Transformation() { Matrix = matrix }; });
        }

        protected RegionOfInterest()
        {
            // Gives conversions a transform even when a subclass constructor sets none, as
            // BoxRoi's one-argument constructor does.
            this._currentTransform = new Transformation();
        }
    }
}
