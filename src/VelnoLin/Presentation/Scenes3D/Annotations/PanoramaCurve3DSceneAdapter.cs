/*
 * Keeps a closed outline in a 3D scene in step with a panorama curve annotation. A Catmull-Rom
 * spline is built from the annotation's transformed control points, and each sample is offset
 * along its normal by half the spline thickness on both sides. The resulting loop is drawn by a
 * freehand scene model with the annotation's pen. Spline data changes rebuild the spline, while
 * ROI position changes only recompute the outline from the existing spline.
 */
namespace VelnoLin.Presentation.Scenes3D.Annotations
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Media3D;

  using VelnoLin.Business.MediaManagement.Contracts.Annotations;
  using VelnoLin.Presentation.Common.Arguments;
  using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

  using Evvovik.Quatato.Utilities;
  using Evvovik.Quatato.Visualization;

  using Pen = Evvovik.Quatato.Utilities.Pen;


  public sealed class PanoramaCurve3DSceneAdapter
    : AnnotationAdapter<IPanoramaCurveAnnotationModel>
  {
    #region Fields

    private readonly SceneModelFreeHand3D _sceneModel;

    private VelnoLin.Tools.CppCliLib.CatmullRomSpline _spline;

    #endregion


    #region Constructors and Destructors

    public PanoramaCurve3DSceneAdapter(Scene3D scene, IPanoramaCurveAnnotationModel annotation, AnnotationAdapterDIArgs diArgs)
      : base(annotation, diArgs)
    {
      // The spline must exist before CreatePoints runs, because that method reads its sampled
      // points and normals.
      this._spline = this.CreateCatmullRomSpline();

      var pen = new Pen(annotation.Color, annotation.Style, annotation.Thickness);
      var points = this.CreatePoints(annotation.SplineData.Thickness / 2);

      var sceneModelConfig = new SceneModelConfig<Scene3D>(scene);
      // The model starts hidden when the annotation is hidden, and SetVisibility changes it later.
      this._sceneModel = new SceneModelFreeHand3D(sceneModelConfig, points, pen) { IsVisible = !annotation.IsHidden };
      this._sceneModel.Activate();

      this.AttachChangeListener();
    }

    #endregion


    #region Public Methods and Operators


    /// <inheritdoc cref="AnnotationAdapter{TAnnotation}.SetVisibility" />
    public override void SetVisibility(bool visibility)
    {
      this._sceneModel.IsVisible = visibility;
    }


    /// <inheritdoc cref="AnnotationAdapter{TAnnotation}.SetSelected" />
    public override void SetSelected(bool isSelected)
    {
    }


    /// <inheritdoc cref="AnnotationAdapter{TAnnotation}.OnDeactivateOverride" />
    public override void OnDeactivateOverride()
    {
      // The scene model is deactivated here before the base adapter's own deactivation runs.
      this._sceneModel.Deactivate();
      base.OnDeactivateOverride();
    }

    #endregion


    #region Methods

    private void AttachChangeListener()
    {
      this.Listener.Attach(
        this.Annotation,
        p => p.SplineData,
        this.RebuildSpline);

      this.Listener.Attach(
        this.Annotation,
        p => p.RoiPosition,
        () => { this.UpdateSpline(this._spline); });
    }


    private void UpdateSpline(VelnoLin.Tools.CppCliLib.CatmullRomSpline spline)
    {
      this._spline = spline;

      this._sceneModel.Points.Clear();

      this._sceneModel.Points = this.CreatePoints(this.Annotation.SplineData.Thickness / 2);
    }


    /// <summary>
    /// Builds one closed loop: the left edge runs forward, the right edge runs backward, and the
    /// first point is repeated at the end. For example, three samples give L0 L1 L2 R2 R1 R0 L0,
    /// which is seven points.
    /// </summary>
    private IList<Point3D> CreatePoints(double halfThickness)
    {
      var middlePoint = this.Annotation.RoiPosition;
      var sampledPoints = this._spline.SampledPoints;
      var sampledNormals = this._spline.SampledNormals;
      var count = sampledPoints.Count;
      var leftPoints = new Point3D[count];
      var rightPoints = new Point3D[count];

      for (var i = 0; i < count; i++)
      {
        leftPoints[i] = sampledPoints[i] + sampledNormals[i] * halfThickness;
        // Every outline point takes the ROI's Z, so the loop lies flat in that plane whatever
        // height the samples have.
        leftPoints[i].Z = middlePoint.Z;
      }

      for (var i = 0; i < count; i++)
      {
        rightPoints[i] = sampledPoints[i] + sampledNormals[i] * -halfThickness;
        rightPoints[i].Z = middlePoint.Z;
      }

      var points = leftPoints.ToList();
      points.AddRange(Enumerable.Reverse(rightPoints));
      points.Add(points[0]);
      return points;
    }

    private VelnoLin.Tools.CppCliLib.CatmullRomSpline CreateCatmullRomSpline()
    {
      var spline =
        new VelnoLin.Tools.CppCliLib.CatmullRomSpline(
          this.Annotation.SplineData.Spline.TransformedControlPoints.ToList(),
          this.Annotation.SplineData.Up);

      // Sampling has to happen here, because SampledPoints and SampledNormals are read right after
      // construction.
      spline.ComputeSampledPointsAndNormals(0.4);

      return spline;
    }
    private void RebuildSpline()
    {
      // Changed spline data means new control points, so a fresh spline replaces the old one and
      // the outline is rebuilt.
      this.UpdateSpline(this.CreateCatmullRomSpline());
    }
    #endregion
  }
}
