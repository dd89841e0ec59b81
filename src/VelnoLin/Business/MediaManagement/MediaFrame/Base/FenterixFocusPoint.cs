using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
   /// <summary>
   /// Base class for FENTERIX' focus point. A focus point represents a 3D point in the scene.
   /// </summary>
   public abstract class FenterixFocusPoint : Tools.Types.NotifyPropertyChangedBase, IFenterixFocusPoint
   {
      /// <summary>
      /// TypeMapper to convert type T to TSurrogate
      /// </summary>
      [Mapper]
      public static GenericTypeMapper MetaDataMapper { get; private set; }

      /// <summary>
      /// Position, RoiPosition and Roi are set together only through Initialize, so they stay
      /// consistent with each other.
      /// </summary>
      private Point3D _position;
      private Point3D _roiPosition;
      private RegionOfInterest _roi;

      static FenterixFocusPoint()
      {
         MetaDataMapper = new GenericTypeMapper();
      }

      /// <summary>
      /// The position in the world in Meters where this focus point is placed.
      /// </summary>
      public Point3D Position { get => _position; private set { _position = value; } }

      /// <summary>
      /// The position inside the ROI
      /// </summary>
      public Point3D RoiPosition { get => _roiPosition; private set { _roiPosition = value; } }

      /// <summary>
      /// The ROI region
      /// </summary>
      public RegionOfInterest Roi { get => _roi; private set { _roi = value; } }

      /// <summary>
      /// Registers the three persisted formats; each keeps the same key so older saved data can
      /// still be read.
      /// </summary>
      [MapperInitialization]
      private static void InitializeMapper()
      {
         DefineMapV1();
         DefineMapV2();
         DefineMapV3();
      }
      
      /// <summary>
      /// Maps only members containing primitive types
      /// </summary>
      private static void DefineMapV1()
      {
         MetaDataMapper
            .DefineMap<FenterixFocusPoint>(1, "VelnoLin.Presentation.Scenes3D.DataTypesA10.FenterixFocusPoint")
            .Ctor(map =>
            {
               // initialize roi 
               var roiPosition = map.GetValue<Point3D>(nameof(RoiPosition));
               // Rect3D.Empty marks a missing box; only a saved box yields a BoxRoiFocusPoint.
               var initializeFromRoi = map.GetValue("InitializedFromRect3D", Rect3D.Empty);
               if (initializeFromRoi != Rect3D.Empty)
               {
                  var roi = new BoxRoi(initializeFromRoi);
                  // The world position is derived from the saved ROI position, not read, since
                  // this format stores no world position.
                  return new BoxRoiFocusPoint(roi.RoiToWorld(roiPosition), roiPosition, roi);
               }

               var initializeFromPanorama = map.GetValue<PanoramaRegion>("InitializedFromPanoramaRegion");
               if (initializeFromPanorama != null)
               {
                  // convert to spline
                  var spline = SplineRoiFocusPoint.ToSplineDefinedRoi(initializeFromPanorama);
                  return new SplineRoiFocusPoint(spline.RoiToWorld(roiPosition), roiPosition, spline);
               }

               // Data with neither a box nor a panorama region cannot be restored and yields null.
               return null;
            });
      }

      /// <summary>
      /// Maps the whole class including roi handling
      /// </summary>
      private static void DefineMapV2()
      {
         MetaDataMapper
            .DefineMap<FenterixFocusPoint>(2, "VelnoLin.Presentation.Scenes3D.DataTypesA10.FenterixFocusPoint")
            .Ctor(map =>
            {
               // Missing values fall back to the origin and a neutral pose, so a plain ROI without
               // transform still loads.
               var roiPosition = map.GetValue(nameof(RoiPosition), new Point3D());
               var viewTransformation = map.GetValue("ViewTransformation", Pose3D.Neutral);


               // initialize roi 
               var initializeFromRoi = map.GetValue("InitializedFromRect3D", Rect3D.Empty);
               if (initializeFromRoi != Rect3D.Empty)
               {
                  var roi = new BoxRoi(initializeFromRoi);

                  // The saved pose maps ROI space to view; its inverse is given to the ROI before
                  // deriving the world position.
                  var inverseViewTransformation = viewTransformation.ToMatrix();
                  inverseViewTransformation.Invert();
                  roi.SetCurrentTransform(inverseViewTransformation);

                  return new BoxRoiFocusPoint(roi.RoiToWorld(roiPosition), roiPosition, roi);
               } 

               var initializeFromPanorama = map.GetValue<PanoramaRegion>("InitializedFromPanoramaRegion");
               if (initializeFromPanorama != null)
               {
                  // convert to spline
                  var spline = new Tools.CppCliLib.CatmullRomSpline(initializeFromPanorama.Spline.TransformedControlPoints.ToList(), new Vector3D(0, 0, 1));
                  // Sample spacing for the spline's points and normals used by the ROI.
                  spline.ComputeSampledPointsAndNormals(0.4);
                  var roi = new SplineDefinedRoi(spline, initializeFromPanorama.Thickness,
                     initializeFromPanorama.Height, initializeFromPanorama.SplineRoiOffset);

                  // invert viewTransformation
                  var inverseViewTransformation = viewTransformation.ToMatrix();
                  inverseViewTransformation.Invert();

                  roi.SetCurrentTransform(inverseViewTransformation);
                  return new SplineRoiFocusPoint(roi.RoiToWorld(roiPosition), roiPosition, roi);
               }

               return null;
            });
      }

      /// <summary>
      /// Maps the position, the roi position and the roi
      /// </summary>
      private static void DefineMapV3()
      {
         // This format stores all three values directly, so nothing is recomputed on load.
         MetaDataMapper
            .DefineMap<FenterixFocusPoint>(3, "VelnoLin.Business.MediaManagement.MediaFrame.Base.FenterixFocusPoint")
            .Prop<Point3D, Point3D>(i => i.Position)
            .Prop<Point3D, Point3D>(i => i.RoiPosition)
            .Prop<RegionOfInterest, RegionOfInterest>(i => i.Roi);
      }

      /// <summary>
      /// Convert the world position of this focus point to a new coordinate system transformation
      /// </summary>
      /// <param name="viewTransformation">The transformation inverse will be applied to the focus point's position</param>
      /// <returns>new focus point clone with the roi position recalculated</returns>
      public IFenterixFocusPoint ChangeViewTransformation(Pose3D viewTransformation)
      {
         // Roi receives the inverse of the pose, matching how loaded ROIs are set up.
         var m = viewTransformation.ToMatrix();
         m.Invert();

         // The transform is set on a copy of the region, so this point's region stays as it was.
         var roi = Roi is BoxRoi boxRoi ? (RegionOfInterest)boxRoi.Clone() : ((SplineDefinedRoi)Roi).Clone();
         roi.SetCurrentTransform(m);

         // do the mapping from world to Roi
         var clone = Clone() as FenterixFocusPoint;
         // World position is kept as is; only the ROI position is recomputed under the new
         // transform.
         clone.Initialize(Position, roi.WorldToRoi(Position), roi);
         return clone;
      }    

      /// <summary>
      /// Change the position of the focus point and return a new Clone instance with changed position
      /// </summary>
      /// <param name="position">The world position in meters inside the scene</param>
      /// <returns></returns>
      public abstract IFenterixFocusPoint ChangePosition(Point3D position);

      public abstract IFenterixFocusPoint Clone();

      internal void Initialize(Point3D position, Point3D roiPosition, RegionOfInterest roi)
      {
         Position = position;
         RoiPosition = roiPosition;
         Roi = roi;
      }
   }
}
