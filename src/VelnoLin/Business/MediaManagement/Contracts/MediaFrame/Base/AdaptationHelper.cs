/*
 * Turns a frame adapt mode and the frame's visualization info (canvas size, region of interest,
 * resolution, scene radius) into a new FrameState, and holds the zoom and panning arithmetic
 * behind it. ComputeAdaptation builds crop margins or an aspect ratio from the ROI and passes them
 * to Crop, which calls CropWithoutPanningAdjustment and then shifts the panning. The fit modes
 * take their zoom from CalculateZoomToShowEntireROIFixed. CalculateBoundedZoomAt applies a zoom
 * step that, when zooming out, stops at the zoom that still shows the whole ROI, and converts its
 * pixel shift into panning. VisualizationInfoResult is the immutable input record.
 */
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Types;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public class AdaptationHelper
    {
        #region Constants

        /// <summary>
        /// Tolerance below which a crop margin counts as zero in IsCroppingAdjustmentNecessary.
        /// </summary>
        public static readonly double MINIMUM_CROP_VALUE = 0.00001;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false only when all four margins lie within MINIMUM_CROP_VALUE of zero as
        /// AlmostEqual judges it. A single non-zero side is enough to require a crop.
        /// </summary>
        public static bool IsCroppingAdjustmentNecessary(double left, double top, double right, double bottom)
        {
            if (left.AlmostEqual(0, MINIMUM_CROP_VALUE) && top.AlmostEqual(0, MINIMUM_CROP_VALUE) && right.AlmostEqual(0, MINIMUM_CROP_VALUE) && bottom.AlmostEqual(0, MINIMUM_CROP_VALUE))
                return false;
            return true;
        }

        /// <summary>
        /// Takes an adapt mode and returns a frame state which can be applied.
        /// </summary>
        /// <param name="mode">adapt mode, specifies how ROI should be adapted</param>
        public static FrameState ComputeAdaptation(FrameAdaptMode mode, FrameState infoRequestState, VisualizationInfoResult infoRequestResult)
        {
            // Right and bottom margins are computed as distances from the ROI edge to the frame
            // edge and then negated in the Thickness. CropWithoutPanningAdjustment adds right and
            // bottom but subtracts left and top, so the negated values shrink the frame on those
            // sides.
            var infoResult = infoRequestResult;

            switch (mode)
            {
                // Example: size 100x80 and ROI Left 10, Top 5, Right 70, Bottom 60 give the margin
                // (10, 5, -30, -20). The new frame is 60x55, moved by (10, 5). Clamping with Max
                // and Min keeps the margins from growing the frame where the ROI reaches past it.
                case FrameAdaptMode.CropOutsideRoi:
                    {
                        var left = Math.Max(0, infoResult.Roi.Left);
                        var right = infoResult.Size.Width - Math.Min(infoResult.Size.Width, infoResult.Roi.Right);
                        var top = Math.Max(0, infoResult.Roi.Top);
                        var bottom = infoResult.Size.Height - Math.Min(infoResult.Size.Height, infoResult.Roi.Bottom);

                        var margin = new System.Windows.Thickness(left, top, -right, -bottom);

                        return Crop(infoRequestState, infoRequestResult, margin, true);
                    }
                // Unlike CropOutsideRoi there is no clamping here. An ROI that extends past the
                // frame gives negative margins, so the frame grows and moves outward to cover it.
                case FrameAdaptMode.FitRoi:
                    {
                        var left = infoResult.Roi.Left;
                        var right = infoResult.Size.Width - infoResult.Roi.Right;
                        var top = infoResult.Roi.Top;
                        var bottom = infoResult.Size.Height - infoResult.Roi.Bottom;
                        var margin = new System.Windows.Thickness(left, top, -right, -bottom);
                        return Crop(infoRequestState, infoRequestResult, margin, true);
                    }
                case FrameAdaptMode.ShrinkToFitRoi:
                case FrameAdaptMode.TopLeftAnchoredShrinkToFitRoi:
                    {
                        // The factors decide where the removed width or height goes.
                        // ShrinkToFitRoi takes half from each side, which keeps the frame centred.
                        // The top-left variant takes all of it from the right or bottom, which
                        // keeps the position.
                        var factors = (mode == FrameAdaptMode.ShrinkToFitRoi) ? Tuple.Create(.5, .5, -.5, -.5) : Tuple.Create(0.0, 0.0, -1.0, -1.0);
                        var roiWidth = infoResult.Roi.Right - infoResult.Roi.Left;
                        var roiHeight = infoResult.Roi.Bottom - infoResult.Roi.Top;
                        // An ROI without area (empty, or of zero width or height) has no aspect
                        // ratio to shrink to, so the requested state is kept.
                        if (!(roiWidth > 0 && roiHeight > 0))
                            return infoRequestState;
                        var r0 = roiWidth / roiHeight;
                        // Crop
                        var croppedState = FrameState.Undefined;
                        var shrinkedSize = new Size();
                        // A frame wider than the ROI aspect ratio loses width; otherwise it loses
                        // height. Example: a 200x100 frame and a 50x50 ROI give r0 = 1, a new
                        // width of 100 and a diff of 100. Centred this gives the margin (50, 0,
                        // -50, 0); top-left anchored it gives (0, 0, -100, 0). Both result in a
                        // width of 100.
                        if (infoResult.Size.Width / infoResult.Size.Height > r0)
                        {
                            // crop vertically
                            var newWidth = r0 * infoResult.Size.Height;
                            var diff = infoResult.Size.Width - newWidth;
                            var margin = new System.Windows.Thickness(factors.Item1 * diff, 0, factors.Item3 * diff, 0);
                            // keepViewConstant is false, so Crop leaves the zoom and panning alone
                            // here. They are replaced just below.
                            croppedState = Crop(infoRequestState, infoRequestResult, margin, false);
                            shrinkedSize = new Size(newWidth, infoResult.Size.Height);
                        }
                        else
                        {

                            // crop horizontally
                            var newHeight = infoResult.Size.Width / r0;
                            var diff = infoResult.Size.Height - newHeight;
                            var margin = new System.Windows.Thickness(0, factors.Item2 * diff, 0, factors.Item4 * diff);
                            croppedState = Crop(infoRequestState, infoRequestResult, margin, false);
                            shrinkedSize = new Size(infoResult.Size.Width, newHeight);

                        }

                        // Zoom
                        var z0 = CalculateZoomToShowEntireROIFixed(infoResult.Roi, infoResult.Resolution, shrinkedSize, infoResult.Radius);
                        // Takes size and position from the crop, zoom from fitting the ROI into
                        // the shrunken size, and resets the panning to zero.
                        return new FrameState(croppedState.Size, croppedState.Position, z0, new Vector(0, 0));
                    }
                case FrameAdaptMode.ZoomToFitRoi:
                    {
                        // An ROI without area gives no zoom to fit, so the requested state is kept.
                        if (!(infoResult.Roi.Width > 0 && infoResult.Roi.Height > 0))
                            return infoRequestState;
                        // Size and position stay as requested. Only the zoom changes, to fit the
                        // ROI into the current canvas size, and the panning is reset.
                        var z0 = CalculateZoomToShowEntireROIFixed(infoResult.Roi, infoResult.Resolution, infoResult.Size, infoResult.Radius);
                        return new FrameState(infoRequestState.Size, infoRequestState.Position, z0, new Vector(0, 0));
                    }
                case FrameAdaptMode.AlignRightToRoi:
                    {
                        // Multiplies the ROI right edge in pixels by the resolution to express it
                        // in panning units. The panning then moves left by that amount; size,
                        // position and zoom are kept.
                        var dX = infoResult.Roi.Right * infoResult.Resolution;
                        return new FrameState(infoRequestState.Size, infoRequestState.Position, infoRequestState.Zoom, infoRequestState.Panning + new Vector(-dX, 0)); ;
                    }
                case FrameAdaptMode.SetWidthToFitRoiAR:
                case FrameAdaptMode.SetWidthToFitRoiARAndZoomToFitRoi:
                    {
                        //set the width of frame to fit right bottom corner of ROI
                        var r0 = infoResult.Roi.Height > 0 ? infoResult.Roi.Width / infoResult.Roi.Height : 1.0;
                        if (double.IsNaN(r0)) r0 = 1.0;
                        var shrinkedSize = new Size(infoResult.Size.Height * r0, infoResult.Size.Height);
                        var zoomNew = infoRequestState.Zoom;
                        // zoom so that it fits right bottom of the ROI as well; an ROI without
                        // area keeps the zoom
                        if (mode == FrameAdaptMode.SetWidthToFitRoiARAndZoomToFitRoi && infoResult.Roi.Width > 0 && infoResult.Roi.Height > 0)
                            zoomNew = CalculateZoomToShowEntireROIFixed(infoResult.Roi, infoResult.Resolution, shrinkedSize, infoResult.Radius);

                        // Any difference between the requested state size and the measured canvas
                        // size is added back onto the new size. Example: a measured size of
                        // 200x100, a requested size of 210x110 and a shrunken size of 50x100 give
                        // 60x110.
                        var diffWidth = infoRequestState.Size.Width - infoResult.Size.Width;
                        var diffHeight = infoRequestState.Size.Height - infoResult.Size.Height;
                        return new FrameState(new Size(shrinkedSize.Width + diffWidth, shrinkedSize.Height + diffHeight), infoRequestState.Position, zoomNew, new Vector(0, 0));
                    }
            }
            // Reached for any mode without a case above.
            throw new FenterixNotSupportedException("Unhandled FrameAdaptMode");
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Crops the frame with the given parameters.
        /// Contrary to the other crop method this method defines the resulting crop margins by means of the
        /// new content region inside the frame, i.e. sort of the inverse of the other crop size definition.
        /// </summary>
        public static FrameState Crop(FrameState state, VisualizationInfoResult visInfo, Thickness margin, bool keepViewConstant)
        {
            // When keepViewConstant is true, the panning is moved by half of the combined left and
            // right margins (and top and bottom) times the resolution. The Y term is negated. This
            // keeps the content that stays in view where it was on screen.
            var nuState = CropWithoutPanningAdjustment(state, visInfo, margin.Left, margin.Top, margin.Right, margin.Bottom, keepViewConstant);

            if (keepViewConstant)
            {
                // Example from CropOutsideRoi: margins (10, 5, -30, -20) at resolution r give fx =
                // -10r and fy = -7.5r. The panning therefore moves by (-10r, +7.5r).
                var fx = (visInfo.Resolution * (margin.Left + margin.Right)) / 2.0;
                var fy = (visInfo.Resolution * (margin.Top + margin.Bottom)) / 2.0;
                nuState.Panning += new Vector(fx, -fy);
            }

            return nuState;
        }

        /// <summary>
        /// Returns the state unchanged when no margin is significant. Otherwise the new size is the
        /// visible size with right and bottom added and left and top removed, and the position
        /// moves by (left, top).
        /// </summary>
        public static FrameState CropWithoutPanningAdjustment(FrameState state, VisualizationInfoResult visInfo, 
            double left, double top, double right, double bottom, bool keepViewConstant)
        {
            if (IsCroppingAdjustmentNecessary(left, top, right, bottom))
            {
                // This is the offset between the state's size and the measured canvas size. It is
                // added back to the result so the offset survives the crop.
                var signX = state.Size.Width - visInfo.Size.Width;
                var signY = state.Size.Height - visInfo.Size.Height;

                // in full size, i.e. the size of the full content
                var fullSizeWidth = visInfo.Size.Width + right - left;
                var fullSizeHeight = visInfo.Size.Height + bottom - top;

                // default case: don't change zoom
                var zoom = state.Zoom;
                // When keepViewConstant is true, the zoom is recomputed for the new size at the
                // same resolution, so one pixel still covers the same scene length. Example:
                // radius 50, resolution 0.5 and a new size of 60x55 give a zoom of 100 / (0.5 *
                // 55) ≈ 3.64.
                var panning = state.Panning;

                // calculate new zoom if desired
                if (keepViewConstant)
                    zoom = CalculateZoomFactor(visInfo.Radius, visInfo.Resolution, fullSizeWidth, fullSizeHeight);

                return new FrameState(
                    new Size(fullSizeWidth + signX, fullSizeHeight + signY),
                    state.Position + new Vector(left, top),
                    zoom, panning);
            }

            return state;
        }

        /// <summary>
        /// Resolution in mm per pixel
        /// </summary>
        public static double CalculateResolution(double sceneRadius, double zoomFactor, double width, double height)
        {
            // Spreads the scene diameter over the shorter canvas side at the given zoom. Example:
            // radius 50, zoom 2 and a 200x100 canvas give 100 / (2 * 100) = 0.5.
            var w = Math.Min(width, height);
            return (sceneRadius * 2) / (zoomFactor * w);
        }

        public static double CalculateZoomFactor(double sceneRadius, double resolution, double width, double height)
        {
            // This is the inverse of CalculateResolution. It uses the same shorter side, so the
            // two functions round-trip a zoom and a resolution.
            var w = Math.Min(width, height);
            return (sceneRadius * 2) / (resolution * w);
        }

        /// <summary>
        /// Callers in this class check that the ROI has positive width and height first, because
        /// the aspect ratio and the inner factor both divide by them.
        /// </summary>
        public static double CalculateZoomToShowEntireROIFixed(Rect sceneROIInCanvasCoords, double canvasResolution,
            Size viewSize, double sceneRadius)
        {
            var roiWidth = sceneROIInCanvasCoords.Right - sceneROIInCanvasCoords.Left;
            var roiHeight = sceneROIInCanvasCoords.Bottom -sceneROIInCanvasCoords.Top;
            var roiAR = roiWidth / roiHeight;
            var viewAR = viewSize.Width / viewSize.Height;
            var zoomFactorAccountingForAR = CalculateZoomToShowEntireROI(roiAR, viewAR);

            // This is the scene radius divided by the canvas resolution. Twice this value, divided
            // by the ROI extent, gives the zoom at which the larger ROI dimension fills the
            // reference extent.
            var sceneResInMM = sceneRadius / canvasResolution;

            // Example: radius 50, resolution 0.5 and an ROI of 100x50 give 100 here and a zoom of
            // max(2, 4) = 4. With equal aspect ratios the aspect factor is 1, so the result is 4.
            var zoomFactorForZoomingInside = Math.Max(2 * sceneResInMM / sceneROIInCanvasCoords.Width, 2 * sceneResInMM / sceneROIInCanvasCoords.Height);
            return zoomFactorAccountingForAR * zoomFactorForZoomingInside;
        }

        public static void CalculateBoundedZoom(Size canvasSize, Rect sceneRoi, double sceneRadius, double sceneResolution, 
            Vector currentPanning, double currentZoom, double zoomFactor, out Vector futurePanning, out double futureZoom)
        {
            // Zooms about the canvas centre.
            CalculateBoundedZoomAt(canvasSize, sceneRoi, sceneRadius, sceneResolution, currentPanning, currentZoom, zoomFactor,
                new Point(canvasSize.Width/2, canvasSize.Height/2), out futurePanning, out futureZoom);
        }

        public static void CalculateBoundedZoomAt(Size canvasSize, Rect sceneRoi, double sceneRadius, double sceneResolution,
            Vector currentPanning, double currentZoom, double zoomFactor, Point zoomFocus, out Vector futurePanning, out double futureZoom)
        {
            var zoomFocusCanvasShift = new Vector(0,0);
            var futureZoomPotentiallyTooLow = currentZoom * zoomFactor;
            // The early returns below hand back the current zoom and a zero panning vector, not
            // the current panning.
            futurePanning = zoomFocusCanvasShift;
            futureZoom = currentZoom;

            if (Double.IsInfinity(sceneResolution))
                return;
            if (!sceneRoi.IsEmpty)
            {
                if (double.IsNaN(sceneRoi.X) || double.IsNaN(sceneRoi.Y) || double.IsNaN(sceneRoi.Width) || double.IsNaN(sceneRoi.Height))
                    return;

                // When zooming out, the zoom is floored at the zoom that shows the whole ROI. The
                // factor is then recomputed from the floored zoom. Example: current zoom 2 and
                // factor 0.5 would give 1; a floor of 1.5 gives a zoom of 1.5 and a factor of
                // 0.75.
                if (zoomFactor < 1)
                {
                    var zoomFloor = CalculateZoomToShowEntireROIFixed(sceneRoi, sceneResolution, canvasSize, sceneRadius);
                    futureZoomPotentiallyTooLow = Math.Max(futureZoomPotentiallyTooLow, zoomFloor);
                    zoomFactor = futureZoomPotentiallyTooLow / currentZoom;
                    zoomFocusCanvasShift = CalculatePanningForBoundedZoom(sceneRoi, zoomFactor, canvasSize, zoomFocus);
                }
                else
                {
                    // The factor is rebuilt from the product, so it equals the requested factor
                    // within rounding.
                    zoomFactor = futureZoomPotentiallyTooLow / currentZoom;
                    zoomFocusCanvasShift = CalculatePanningForBoundedZoom(sceneRoi, zoomFactor, canvasSize, zoomFocus);
                }
            }

            futureZoom = futureZoomPotentiallyTooLow;
            // The pixel shift is turned into panning at the new zoom's resolution and added to the
            // current panning. An empty ROI skips the bounding, so only the plain zoom product
            // applies and the panning stays put.
            futurePanning = currentPanning + ConvertCanvasShiftToPanning(zoomFocusCanvasShift, canvasSize, sceneRadius, futureZoomPotentiallyTooLow);
        }

        /// <summary>
        /// Vector is a value type, so the caller's vector is not changed. The clamped copy is
        /// returned.
        /// </summary>
        public static Vector ClampPanning(Vector panInPixels, Size canvasSize, Rect canvasRoi)
        {
            var canvasViewPortRectangle = new Rect(canvasSize);

            // A positive X pan is allowed only while the ROI sticks out past the viewport's right
            // edge, and at most by that overhang. A negative pan likewise depends on the left
            // edge. Example: a 200-wide canvas, ROI Right 230 and a pan of 50 give 30; with no
            // overhang the pan becomes 0.
            if (panInPixels.X > 0)
                panInPixels.X = canvasRoi.Right > canvasViewPortRectangle.Right ? Math.Min(canvasRoi.Right - canvasViewPortRectangle.Right, panInPixels.X) : 0;
            else
                panInPixels.X = canvasRoi.Left < canvasViewPortRectangle.Left ? Math.Max(canvasRoi.Left - canvasViewPortRectangle.Left, panInPixels.X) : 0;

            // On Y a positive pan depends on the ROI reaching above the top edge, and a negative
            // pan on the ROI reaching below the bottom edge.
            if (panInPixels.Y > 0)
                panInPixels.Y = canvasRoi.Top < canvasViewPortRectangle.Top ? Math.Min(canvasViewPortRectangle.Top - canvasRoi.Top, panInPixels.Y) : 0;
            else
                panInPixels.Y = canvasRoi.Bottom > canvasViewPortRectangle.Bottom ? Math.Max(canvasViewPortRectangle.Bottom - canvasRoi.Bottom, panInPixels.Y) : 0;

            return panInPixels;
        }

        public static Vector ConvertCanvasShiftToPanning(Vector canvasShift, Size canvasSize, double sceneRadius, double zoom)
        {
            // Converts pixels to panning units by multiplying with the resolution at the given
            // zoom.
            var canvasResolution = CalculateResolution(sceneRadius, zoom, canvasSize.Width, canvasSize.Height);
            return new Vector(canvasShift.X * canvasResolution, canvasShift.Y * canvasResolution);
        }
        
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Used to zoom to ROI taking into account the aspect ratio.
        /// 1: fills the display horizontally
        /// 0: fills the display vertically
        /// </summary>
        private static double CalculateZoomToShowEntireROI(double roiAR, double canvasAR)
        {
            // The result is at most 1. Example: ROI aspect ratio 2 in a square canvas gives min(1,
            // 2, 0.5) = 0.5, which halves the zoom so a wide ROI fits across. Equal aspect ratios
            // of 2 give 1.
            return Math.Min(1, Math.Min(roiAR / Math.Min(1,canvasAR), Math.Max(1,canvasAR) / roiAR));
        }

        /// <summary>
        /// Scales the ROI about its centre and clamps the zoom focus into the canvas area the
        /// zoomed ROI can cover. It then computes the pan that keeps the focus fixed. A margin
        /// below zero means the zoomed ROI would leave a gap at that edge inside the bounds.
        /// </summary>
        private static Vector CalculatePanningForBoundedZoom(Rect sceneRoi, double zoomFactor, Size canvasSize, Point zoomFocus)
        {
            Rect zoomedSceneRectangle = CalculateZoomedSceneRectangle(sceneRoi, zoomFactor);
            Rect canvasRoiBounds = CalculateCanvasROIBounds(canvasSize, zoomedSceneRectangle);
            Point validZoomFocus = zoomFocus;
            validZoomFocus.X = Math.Max(zoomFocus.X, canvasRoiBounds.Left);
            validZoomFocus.X = Math.Min(validZoomFocus.X, canvasRoiBounds.Right);
            validZoomFocus.Y = Math.Max(zoomFocus.Y, canvasRoiBounds.Top);
            validZoomFocus.Y = Math.Min(validZoomFocus.Y, canvasRoiBounds.Bottom);
            Vector pan = ComputePanningInPixelsForZoomedFocus(canvasSize, validZoomFocus, zoomFactor);

            var upperMarginVertical = canvasRoiBounds.Top - (zoomedSceneRectangle.Top + pan.Y);
            var lowerMarginVertical = zoomedSceneRectangle.Bottom + pan.Y - canvasRoiBounds.Bottom;
            var upperMarginHorizontal = canvasRoiBounds.Left - (zoomedSceneRectangle.Left + pan.X);
            var lowerMarginHorizontal = zoomedSceneRectangle.Right + pan.X - canvasRoiBounds.Right;
            var fixNegativeMargins = false;
            Point newFocusPoint = validZoomFocus;
            // On an axis with a gap, the focus on that axis goes back to the canvas centre. The
            // pan is recomputed and then corrected by CalculatePanningForNegativeMargins.
            if (upperMarginVertical < 0 || lowerMarginVertical < 0)
            {
                fixNegativeMargins = true;
                newFocusPoint.Y = canvasSize.Height / 2;
            }
            if (upperMarginHorizontal < 0 || lowerMarginHorizontal < 0)
            {
                fixNegativeMargins = true;
                newFocusPoint.X = canvasSize.Width / 2;
            }
            if (fixNegativeMargins)
            {
                pan = ComputePanningInPixelsForZoomedFocus(canvasSize, newFocusPoint, zoomFactor);
                var aUVM = canvasRoiBounds.Top - (zoomedSceneRectangle.Top + pan.Y);
                var aLVM = zoomedSceneRectangle.Bottom + pan.Y - canvasRoiBounds.Bottom;
                var aUHM = canvasRoiBounds.Left - (zoomedSceneRectangle.Left + pan.X);
                var aLHM = zoomedSceneRectangle.Right + pan.X - canvasRoiBounds.Right;
                // The two axes pass their margins in opposite order, and that order sets the sign
                // of each correction.
                var addPanningForVertical = CalculatePanningForNegativeMargins(aUVM, aLVM);
                var addPanningForHorizontal = CalculatePanningForNegativeMargins(aLHM, aUHM);
                pan.Y += addPanningForVertical;
                pan.X += addPanningForHorizontal;
            }
            return pan;
        }

        /// <summary>
        /// Returns the shift that closes the gap on the negative side, but by no more than the
        /// spare margin on the other side. When both sides are negative it splits the difference to
        /// centre the content. Example: (-10, 4) gives -4, (4, -10) gives 4, and (-10, -4) gives
        /// -3. Two non-negative margins give 0.
        /// </summary>
        private static double CalculatePanningForNegativeMargins(double lowerMargin, double upperMargin)
        {
            var pan = 0.0;
            if (lowerMargin < 0.0 && upperMargin > 0.0)
            {
                pan = -Math.Min(-lowerMargin, upperMargin);
            }
            // only upper margin is negative, do the same but inverse lower/upper (and invert sign of pan)
            else if (lowerMargin > 0.0 && upperMargin < 0.0)
            {
                pan = Math.Min(+lowerMargin, -upperMargin);
            }
            // both negative, center
            else if(lowerMargin < 0.0 && upperMargin < 0.0)
            {
                var panDeltaNeeded = lowerMargin - upperMargin;
                pan = panDeltaNeeded * .5;
            }
            return pan;
        }

        /// <summary>
        /// Centres on the canvas a rectangle that is the smaller of the ROI and the canvas in each
        /// dimension. Example: a 200x100 canvas and a 150x150 ROI give a 150x100 rectangle at (25,
        /// 0).
        /// </summary>
        private static Rect CalculateCanvasROIBounds(Size canvasSize, Rect sceneRoi)
        {
            var roiViewPortWidth = sceneRoi.Width < canvasSize.Width ? sceneRoi.Width : canvasSize.Width;
            var roiViewPortHeight = sceneRoi.Height < canvasSize.Height ? sceneRoi.Height : canvasSize.Height;
            var roiViewPortVerticalOffset = canvasSize.Height - roiViewPortHeight;
            double roiViewPortTop = 0;
            if (roiViewPortVerticalOffset > 0)
            {
                roiViewPortTop = roiViewPortVerticalOffset / 2;
            }
            var roiViewPortHorizontalOffset = canvasSize.Width - roiViewPortWidth;
            double roiViewPortLeft = 0;
            if (roiViewPortHorizontalOffset > 0)
            {
                roiViewPortLeft = roiViewPortHorizontalOffset / 2;
            }

            return new Rect(new Point(roiViewPortLeft, roiViewPortTop), new Size(roiViewPortWidth, roiViewPortHeight));
        }

        /// <summary>
        /// Scales the ROI about its centre. Example: ROI (10, 10, 40, 20) with factor 2 gives (-10,
        /// 0, 80, 40).
        /// </summary>
        private static Rect CalculateZoomedSceneRectangle(Rect sceneRoi, double zoomFactor)
        {
            var zoomedWidth = sceneRoi.Width * zoomFactor - sceneRoi.Width;
            var zoomedHeight = sceneRoi.Height * zoomFactor - sceneRoi.Height;
            var zoomedSceneWidth = sceneRoi.Width * zoomFactor;
            var zoomedSceneHeight = sceneRoi.Height * zoomFactor;
            var zoomedSceneLeft = sceneRoi.Left - zoomedWidth / 2;
            var zoomedSceneTop = sceneRoi.Top - zoomedHeight / 2;
            return new Rect(zoomedSceneLeft, zoomedSceneTop, zoomedSceneWidth, zoomedSceneHeight);
        }

        /// <summary>
        /// Gives the pixel pan that keeps the focus point at the same screen position after
        /// zooming: the offset from the canvas centre times (factor - 1), with Y negated. Example:
        /// a 200x100 canvas, focus (150, 50) and factor 2 give a pan of (50, 0).
        /// </summary>
        private static Vector ComputePanningInPixelsForZoomedFocus(Size canvasSize, Point canvasFocus, double zoomFactor)
        {
            var viewRelativeCenterX = canvasSize.Width / 2;
            var viewRelativeCenterY = canvasSize.Height / 2;
            var deltaX = canvasFocus.X - viewRelativeCenterX; 
            var deltaY = canvasFocus.Y - viewRelativeCenterY;
            var pixelPanX = deltaX * zoomFactor - deltaX;
            var pixelPanY = 0.0 - (deltaY * zoomFactor - deltaY);
            return new Vector(pixelPanX, pixelPanY);
        }
        #endregion

    }

    /// <summary>
    /// Immutable record of one measurement: canvas size, ROI in canvas pixels, resolution and scene
    /// radius. AdaptationHelper reads these values to compute crops and zooms.
    /// </summary>
    public class VisualizationInfoResult : IVisualizationInfoResult
    {
        private readonly Size _size;
        private readonly Rect _roi;
        private readonly double _resolution;
        private readonly double _radius;

        public VisualizationInfoResult(Size size, Rect roi, double resolution, double radius)
        {
            _size = size;
            _roi = roi;
            _resolution = resolution;
            _radius = radius;
        }
        public Size Size => _size;

        public Rect Roi => _roi;

        public double Resolution => _resolution;

        public double Radius => _radius;
    }
}
