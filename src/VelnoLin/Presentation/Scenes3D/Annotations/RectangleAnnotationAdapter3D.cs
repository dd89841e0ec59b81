/*
 * Draws a rectangle annotation in a 3D scene as four line segments held by a scene line model. The
 * constructor builds the model with a pen made from the annotation's color, style and thickness
 * and with visibility taken from its hidden flag. It then computes the lines and activates the
 * model. Visibility, style and geometry updates each change the model and then re-render the
 * scene, and deactivation deactivates the model before running the base handling.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
   public sealed class RectangleAnnotationAdapter3D : RectangleAnnotationAdapterBase
   {
      /// <summary>
      /// Owns the four edge lines; every change made through it is followed by a scene render.
      /// </summary>
      private readonly SceneModelLines<Scene3D, Line3D> _sceneModel;

      public RectangleAnnotationAdapter3D(Scene3D scene, IRectangleAnnotationModel annotation, AnnotationAdapterDIArgs diArgs)
         : base(annotation, diArgs)
      {
         _sceneModel = new SceneModelLines<Scene3D, Line3D>(new SceneModelConfig<Scene3D>(scene))
         {
            LinePen = new Pen(Annotation.Color, Annotation.Style, Annotation.Thickness),
            IsVisible = !annotation.IsHidden
         };
         // The lines are set before Activate, so the model is activated with the rectangle
         // geometry already in place.
         UpdateRectangle();
         _sceneModel.Activate();
      }

      public override void SetVisibility(bool visibility)
      {
         _sceneModel.IsVisible = visibility;
         _sceneModel.Scene.RenderScene();
      }

      public override void OnDeactivateOverride()
      {
         _sceneModel.Deactivate();
         base.OnDeactivateOverride();
      }

      protected override void UpdateStyle(Pen pen)
      {
         _sceneModel.LinePen = pen;
         _sceneModel.Scene.RenderScene();
      }

      protected override void UpdateRectangle()
      {
         OrientedRectangle orientedRectangle = Annotation.Rectangle;

         // P acts as the rectangle's center, because both corners below lie half a side away from
         // it along U and along V.
         var cornerP4 = orientedRectangle.P;
         orientedRectangle = Annotation.Rectangle;
         Vector3D normalUnitary = orientedRectangle.U;
         // With the Small appearance both sides are twice the annotated object's radius; otherwise
         // the fixed sizes are 25 along U and 40 along V.
         double normalOffset = (Annotation.Appearance == RectangleAnnotationAppearance.Small) ? Annotation.AnnotatedObject.Radius * 2 : 25;
         Vector3D normal = normalUnitary * normalOffset;
         orientedRectangle = Annotation.Rectangle;
         Vector3D sideUnitary = orientedRectangle.V;
         double rangeOffset = (Annotation.Appearance == RectangleAnnotationAppearance.Small) ? Annotation.AnnotatedObject.Radius * 2 : 40;
         Vector3D vectorToSide = sideUnitary * rangeOffset;
         // Opposite corners, worked for the Small appearance with radius 5, center at the origin,
         // U=(1,0,0) and V=(0,1,0): both sides are 10, giving P1=(-5,-5,0) and P3=(5,5,0).
         Point3D cornerP1 = cornerP4 - normal / 2 - vectorToSide / 2;
         Point3D cornerP3 = cornerP4 + normal / 2 + vectorToSide / 2;

         // Two edges start at P1 and run along U and V, and two start at P3 and run back along V
         // and U, which closes the rectangle.
         var lines = new Line3D[4
         ]
         {
            new Line3D{Start = cornerP1, End = cornerP1 + normal},
            new Line3D{Start = cornerP3, End = cornerP3 - vectorToSide},
            new Line3D{Start = cornerP1, End = cornerP1 + vectorToSide},
            new Line3D{Start = cornerP3, End = cornerP3 - normal}
         };

         _sceneModel.SetLines(lines);

         _sceneModel.Scene.RenderScene();
      }
   }
}
