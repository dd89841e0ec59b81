/*
 * Models an axis-aligned box in region coordinates, placed in the world by the CurrentTransform
 * inherited from RegionOfInterest. Containment tests take points already in region coordinates,
 * while corner points come back in world coordinates. A static registration with the shared mapper
 * saves Box under version 1 and rebuilds the region from it. Equality and hashing look only at Box
 * and ignore the transform.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Tools.Domain.Core
{
    public class BoxRoi : RegionOfInterest
    {
        private Rect3D box;

        [MapperInitialization]
        private static void InitializeMapper()
        {
            {
                var parameter = Expression.Parameter(typeof(BoxRoi), "i");

                // The Box getter is bound through an expression tree built from get_Box. The Ctor
                // lambda calls the one-argument constructor, so a rebuilt region keeps the default
                // Transformation created by the base constructor.
                MetaDataMapper
                    .DefineMap<BoxRoi>(1, "VelnoLin.Tools.Domain.Core.BoxRoi")
                    .Prop(Expression.Lambda<Func<BoxRoi, Rect3D>>(Expression.Property(parameter, typeof(BoxRoi).GetMethod("get_Box", new Type[] { })), new ParameterExpression[] { parameter }))
                    .Ctor(meta => new BoxRoi(meta.GetValue<Rect3D>(i => i.Box)));
            }
        }

        public BoxRoi(Rect3D box)
        {
            this.Box = box;
        }

        public BoxRoi(Rect3D box, Transformation roiToWorldTransformation)
        {
            this.Box = box;
            this.CurrentTransform = roiToWorldTransformation;
        }

        public Rect3D Box
        {
            get
            {
                return this.box;
            }
            set
            {
                this.box = value;
            }
        }

        public override double RoiRadius
        {
            get
            {
                var rect = this.Box;
                // Half the longest side, so a box of size 2 x 6 x 4 gives 3.
                return Math.Max(rect.SizeX, Math.Max(rect.SizeY, rect.SizeZ)) / 2;
            }
        }

        public BoxRoi Clone()
        {
            // Rect3D is a value type, so the copy already owns its Box. The transform is a class
            // instance, so it gets CurrentTransform.Clone() and does not share the original's
            // Transformation object.
            var bRoi = (BoxRoi)MemberwiseClone();
            bRoi.Box = new Rect3D(Box.Location.Copy(), Box.Size.Copy());
            bRoi.CurrentTransform = CurrentTransform.Clone();
            return bRoi;
        }

        /// <summary>
        /// roiPoint must already be in region coordinates, for example from WorldToRoi.
        /// </summary>
        public override bool IsRoiPointInside(Point3D roiPoint)
        {
            var rect = this.Box;

            return rect.Contains(roiPoint);
        }

        public override System.Collections.Generic.IEnumerable<Point3D> GetCornerPoints()
        {
            // The list holds the eight corners passed through the final matrix of CurrentTransform.
            return BoxExtension.GetCornerPoints(this.Box).Select(p => this.CurrentTransform.GetFinalMatrix().Transform(p)).ToList();
        }

        public override int GetHashCode()
        {
            // Hashes only Box, matching Equals.
            return this.Box.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var bObj = obj as BoxRoi;
            if (bObj == null)
                return false;
            // obj is typed as object here, so this is a reference check that skips the Box
            // comparison.
            if (this == obj)
                return true;

            return this.Equals(bObj);
        }

        /// <summary>
        /// Two regions with equal Box but different transforms compare as equal.
        /// </summary>
        public bool Equals(BoxRoi obj)
        {
            if (obj == null)
                return false;

            var rect = this.Box;
            return rect.Equals(obj.Box);
        }
    }
}
