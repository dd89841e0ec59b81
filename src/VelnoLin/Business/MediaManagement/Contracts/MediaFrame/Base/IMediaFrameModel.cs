using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Core frame contract: geometry in mm, zoom and panning, grayscale settings, coordinate
    /// transforms and media handling. Setters for values that have a range should be kept within
    /// that range. Use the SetBounded* and Bounded* methods to have the frame enforce limits.
    /// </summary>
    public interface IMediaFrameModel :
        IAnnotationHost,
        IInteractionHost,
        IFilterHost,
        IIdentifyable,
        IClosable,
        VelnoLin.Tools.Extensions.Mixins.IMixinHost
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the media root.
        /// </summary>
        IMediaBaseModel MediaRoot { get; set; }

        /// <summary>
        /// Gets or sets the length unit.
        /// </summary>
        LengthUnit LengthUnit { get; set; }

        /// <summary>
        /// Gets the original length unit.
        /// </summary>
        LogicalUnit OriginalLengthUnit { get; }

        /// <summary>
        /// Gets or sets the width in mm.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets the width in mm. range.
        /// </summary>
        RangeWithDefault<double> WidthRange { get; }

        /// <summary>
        /// Gets or sets the height in mm.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets the height in mm. range.
        /// </summary>
        RangeWithDefault<double> HeightRange { get; }

        /// <summary>
        /// Gets or sets the x in mm.
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// Gets the X in mm. range.
        /// </summary>
        RangeWithDefault<double> XRange { get; }

        /// <summary>
        /// Gets or sets the y in mm.
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// Gets the Y in mm. range.
        /// </summary>
        RangeWithDefault<double> YRange { get; }

        /// <summary>
        /// Gets or sets the zoom factor.
        /// </summary>
        double Zoom { get; set; }

        /// <summary>
        /// Gets the zoom factor range.
        /// </summary>
        RangeWithDefault<double> ZoomRange { get; }

        /// <summary>
        /// Gets or sets the camera.
        /// </summary>
        CompiledCamera Camera { get; set; }

        /// <summary>
        /// Resolution in mm.
        /// </summary>
        double Resolution { get; }

        /// <summary>
        /// Gets or sets the panning.
        /// </summary>
        Vector Panning { get; set; }

        /// <summary>
        /// Gets the focus point.
        /// </summary>
        IFenterixFocusPoint FocusPoint { get; }

        /// <summary>
        /// Get the focus point location output value.
        /// </summary>
        SimpleRay3D DisplayFocus { get; }

        /// <summary>
        /// Gets the size of the content.
        /// </summary>
        Size ContentSize { get; }

        /// <summary>
        /// Gets or sets the padding factor.
        /// </summary>
        int Padding { get; set; }

        /// <summary>
        /// Gets or sets the contrast.
        /// </summary>
        double Contrast { get; set; }

        /// <summary>
        /// Gets the contrast range.
        /// </summary>
        RangeWithDefault<double> ContrastRange { get; }

        /// <summary>
        /// Gets or sets the brightness.
        /// </summary>
        double Brightness { get; set; }

        /// <summary>
        /// Gets the brightness range.
        /// </summary>
        RangeWithDefault<double> BrightnessRange { get; }

        /// <summary>
        /// Gets or sets the gamma value.
        /// </summary>
        double Gamma { get; set; }

        /// <summary>
        /// Gets the gamma value range.
        /// </summary>
        RangeWithDefault<double> GammaRange { get; }

        /// <summary>
        /// Gets or sets a flag which indicates whether to apply inversion filter.
        /// </summary>
        bool ApplyInversion { get; set; }

        /// <summary>
        /// Gets or sets a flag which indicates whether to apply pseudo color filter.
        /// </summary>
        bool ApplyPseudoColors { get; set; }

        /// <summary>
        /// Radius of the visualization, matching IVisualizationInfoResult.Radius.
        /// </summary>
        double Radius { get; }

        /// <summary>
        /// Gets a flag which indicates whether opened volume was equipped with a restored
        /// post processing which is aligned with what happened in 3DViewer. 
        /// </summary>
        bool IsRestoreApplied { get; }

        /// <summary>
        /// Creates a progress sequence for long-running frame work. Each call yields a new
        /// sequence.
        /// </summary>
        Func<IProgressSequence> ProgressSequenceFactory { get; }

        /// <summary>
        /// Raised when media is closing.
        /// </summary>
        event EventHandler ModelClosing;

        /// <summary>
        /// Resets the filter chain to the frame's defaults.
        /// </summary>
        void SetFilterChainToDefault();

        /// <summary>
        /// Transforms projection coordinate to content coordinate.
        /// </summary>
        /// <param name="p">projection coordinate</param>
        /// <returns>content coordinate</returns>
        Point ProjectionToContent(Point3D p);

        /// <summary>
        /// Transforms content coordinate to projection coordinate.
        /// </summary>
        /// <param name="p">content coordinate</param>
        /// <returns>projection coordinate</returns>
        Point3D ContentToProjection(Point3D p);

        /// <summary>
        /// Transforms frame coordinate to content coordinate.
        /// </summary>
        /// <param name="p">frame coordinate</param>
        /// <returns>content coordinate</returns>
        Point FrameToContent(Point p);

        /// <summary>
        /// Transforms content coordinate to frame coordinate.
        /// </summary>
        /// <param name="p">content coordinate</param>
        /// <returns>frame coordinate</returns>
        Point ContentToFrame(Point p);

        /// <summary>
        /// Whether this frame can show the given media. Check this before assigning MediaRoot.
        /// </summary>
        bool Accepts(IMediaBaseModel media);

        /// <summary>
        /// Same check, using a summary container so no model has to be loaded.
        /// </summary>
        bool Accepts(IMediaSummaryContainer mediaSummaryContainer);

        /// <summary>
        /// Memory cost of assigning the media to MediaRoot.
        /// </summary>
        IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media);

        /// <summary>
        /// Tries to get visualization info.
        /// </summary>
        VisualizationInfoResult TryGetVisualizationInfo();

        /// <summary>
        /// Gets the state of the frame.
        /// </summary>
        FrameState GetFrameState();

        /// <summary>
        /// Computes a normalized camera to reflect the state of the viewport.
        /// </summary>
        CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize);

        /// <summary>
        /// Sets the display focus ray returned by DisplayFocus.
        /// </summary>
        void SetDisplayFocus(SimpleRay3D displayFocus);

        /// <summary>
        /// Sets the zoom clamped to ZoomRange.
        /// </summary>
        void SetBoundedZoom(double zoom);

        /// <summary>
        /// Multiplies the zoom by zoomFactor around zoomCenter, within limits. For example, a
        /// factor of 2 doubles the zoom and keeps zoomCenter in place.
        /// </summary>
        void BoundedZoomAt(double zoomFactor, Point zoomCenter);

        /// <summary>
        /// Sets panning to the nearest allowed value.
        /// </summary>
        void SetBoundedPanning(Vector desiredPanning);

        /// <summary>
        /// Pans by a pixel delta, within limits.
        /// </summary>
        void BoundedPan(double xPixels, double yPixels);

        /// <summary>
        /// Fits the frame to the aspect ratio using the given mode.
        /// </summary>
        void Adapt(FrameAdaptMode mode);

        /// <summary>
        /// Crops the frame by the given margins on each side.
        /// </summary>
        void Crop(double left, double top, double right, double bottom);

        /// <summary>
        /// Copies this frame's state into target.
        /// </summary>
        void CopyTo(IMediaFrameModel target);

        /// <summary>
        /// Sets the position of the focus point.
        /// </summary>
        void SetPosition(Point3D position);
    }
}
