/*
 * Turns a signed zoom step into a multiplicative factor and applies it to the frame's zoom and
 * panning. The result is bounded using the content size, region of interest and visualization
 * info. Subclasses call Zoom, which derives the factor, passes it to BoundedZoom and then
 * refreshes the directly affected scenes. The region of interest comes from the supplied function
 * or, if none is given, from the frame's visualization info.
 */
using VelnoLin.Business.MediaManagement.Contracts.Configuration;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;
using System.Windows;

namespace VelnoLin.Presentation.Model.Interaction
{
   public abstract class InteractorZoomBase : Interactor <IMediaFrameModel>
   {
      #region fields
      protected readonly Func<IMediaFrameModel, Rect> _getRoiFunc;
      #endregion

      #region constructor
      public InteractorZoomBase(PriorityInfo priority, IMediaFrameModel scene, Func<IMediaFrameModel, Rect> getRoiFunc = null) : base(priority, scene)
      {
          _getRoiFunc = getRoiFunc ?? (frame => frame.TryGetVisualizationInfo().Roi);
      }

      #endregion

      #region protected methods

      protected void Zoom(double delta, double canvasFocusX, double canvasFocusY)
      {
          // The factor is the constant raised to the step for positive steps and its reciprocal
          // raised to the negated step for negative ones. A step of 2 gives the constant squared,
          // a step of -2 gives its inverse, and 0 leaves the zoom unchanged.
          double zoomFactor;
          if (delta < 0)
          {
              zoomFactor = Math.Pow(1 / 1.0256410256410258, -delta);
          }
          else if (delta > 0)
          {
              zoomFactor = Math.Pow(1.0256410256410258, delta);
          }
          else
          {
              zoomFactor = 1;
          }

          BoundedZoom(zoomFactor, new Point(canvasFocusX, canvasFocusY));
          UpdateDirectScenes();
      }

      protected void BoundedZoom(double zoomFactor, Point canvasFocus)
      {
          var visualizationInfoResult = MyContext.TryGetVisualizationInfo();

          AdaptationHelper.CalculateBoundedZoomAt(MyContext.ContentSize,
                                                  _getRoiFunc(MyContext),
                                                  visualizationInfoResult.Radius,
                                                  visualizationInfoResult.Resolution,
                                                  MyContext.Panning,
                                                  MyContext.Zoom,
                                                  zoomFactor,
                                                  canvasFocus,
                                                  out var panning,
                                                  out var zoom);
          // Zoom and panning are computed together from the same starting state, so both new
          // values are written back as a pair.
          MyContext.Zoom = zoom;
          MyContext.Panning = panning;
      }
      #endregion
   }
}
