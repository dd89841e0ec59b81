/*
 * Supplies a scale annotation's drawing sizes (text size, line thicknesses and end-marker heights,
 * some with a shadow variant) together with the canvas resolution. The sizes start at fixed base
 * values. Once a model is set, they become those bases times the model's VisualElementScale, and
 * they are recomputed whenever that scale changes. One injected listener holds the model
 * subscription and, for on-screen use, a subscription to the media frame's Resolution.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;


namespace VelnoLin.Presentation.Scenes3D.Annotations;


public class ScaleAnnotationViewModel : ViewModelBase<IScaleAnnotationModel>
{
    private readonly INotifyPropertyChangedListener _scaleModelChangedListener;
    private double _scaleTextSize;
    private double _shadowScaleThickness;
    private double _scaleThickness;
    private double _limitShadowScaleMarkerHeight;
    private double _limitScaleMarkerHeight;
    private double _canvasResolution;


    public ScaleAnnotationViewModel(IMediaFrameModel mediaFrame,
        INotifyPropertyChangedListener scaleModelChangedListener,
        IOffscreenRenderingData? offscreenRenderingData = default)
    {
        _scaleModelChangedListener = scaleModelChangedListener;

        // These defaults equal the multipliers in ResizeScaleIndicatorSize, so a scale of 1
        // reproduces them; change both places together.
        _scaleTextSize = 10;
        _shadowScaleThickness = 3;
        _scaleThickness = 1;
        _limitScaleMarkerHeight = 9;
        _limitShadowScaleMarkerHeight = 11;

        // Offscreen rendering returns early, so its resolution is copied once and no Resolution
        // subscription is made.
        if (offscreenRenderingData != null)
        {
            CanvasResolution = offscreenRenderingData.CanvasResolution;
            return;
        }

        CanvasResolution = mediaFrame.Resolution;

        // Keeps CanvasResolution following the frame's Resolution after the initial copy above.
        _scaleModelChangedListener
            .Attach(mediaFrame,
                mf => mf.Resolution,
                () => CanvasResolution = mediaFrame.Resolution);
    }

    public double CanvasResolution
    {
        get => _canvasResolution;
        private set => CompareSetRaiseProperty(ref _canvasResolution, value, () => CanvasResolution);
    }

    public double ScaleTextSize
    {
        get => _scaleTextSize;
        set => CompareSetRaiseProperty(ref _scaleTextSize, value, () => ScaleTextSize);
    }

    public double ShadowScaleThickness
    {
        get => _shadowScaleThickness;
        set => CompareSetRaiseProperty(ref _shadowScaleThickness, value, () => ShadowScaleThickness);
    }

    public double ScaleThickness
    {
        get => _scaleThickness;
        set => CompareSetRaiseProperty(ref _scaleThickness, value, () => ScaleThickness);
    }

    public double LimitShadowScaleMarkerHeight
    {
        get => _limitShadowScaleMarkerHeight;
        set => CompareSetRaiseProperty(ref _limitShadowScaleMarkerHeight, value, () => LimitShadowScaleMarkerHeight);
    }

    public double LimitScaleMarkerHeight
    {
        get => _limitScaleMarkerHeight;
        set => CompareSetRaiseProperty(ref _limitScaleMarkerHeight, value, () => LimitScaleMarkerHeight);
    }

    protected override void ModelChanged(IScaleAnnotationModel? oldModel, IScaleAnnotationModel? newModel)
    {
        // Detaching the old model first stops its scale changes from resizing the indicators once
        // another model is shown.
        oldModel?.InvokeOnInstanceIfNotNull(x => _scaleModelChangedListener.Detach(x));
        newModel?.InvokeOnInstanceIfNotNull(x => _scaleModelChangedListener
            .Attach(x,
                x => x.VisualElementScale,
                ResizeScaleIndicatorSize));

        // Attaching reacts only to later changes, so sizes are computed here for the new model's
        // current scale; a null model leaves the last sizes in place.
        if (newModel != null)
        {
            ResizeScaleIndicatorSize();
        }
    }

    private void ResizeScaleIndicatorSize()
    {
        // Each size is its base times the scale; for example, scale 2 gives text 20, thicknesses 2
        // and 6, and marker heights 18 and 22.
        ScaleTextSize = 10 * Model!.VisualElementScale;
        ScaleThickness = 1 * Model!.VisualElementScale;
        ShadowScaleThickness = 3 * Model!.VisualElementScale;
        LimitScaleMarkerHeight = 9 * Model!.VisualElementScale;
        LimitShadowScaleMarkerHeight = 11 * Model!.VisualElementScale;
    }
}
