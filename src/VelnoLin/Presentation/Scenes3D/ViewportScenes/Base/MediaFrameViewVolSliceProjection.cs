/*
 * Abstract WPF base view for a slice projection of a volume. A static constructor hooks volume
 * property changes to OnVolumeChanged, which updates the scene extent from the current volume.
 * When the volume id differs from the previous one, it hands the scan to the projection's
 * visualization manager and resets the lookup table. A left-button press maps the slice back from
 * world space, projects the region-of-interest bounding box and starts a widget annotation
 * interaction only when the click falls inside it. Subclasses supply the Scene and the volume
 * projection manager, which also serves as VisuManager.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

using Tools = VelnoLin.Tools;

public abstract class MediaFrameViewVolSliceProjection : MediaFrameViewVolProjection
{
    private readonly WidgetAnnotationHelper _widgetAnnotationHelper;
    private IAnnotationWpfFactory? _annotationWpfAdapterFactory;

    static MediaFrameViewVolSliceProjection()
    {
        // Overriding the metadata for this type routes every Volume change on instances of it and
        // its subclasses through OnVolumeChanged.
        VolumeProperty.OverrideMetadata(typeof(MediaFrameViewVolSliceProjection),
            new PropertyMetadata(OnVolumeChanged));
    }

    protected MediaFrameViewVolSliceProjection()
    {
        var annotationModelFactory = new AnnotationModelFactory(
            new Tools.Extensions.Color.ColorProvider());
        _widgetAnnotationHelper = new WidgetAnnotationHelper(this, annotationModelFactory);
    }

    protected override VelnoLin.Presentation.Scenes3D.VisuManager.VisuManager VisuManager =>
        (VelnoLin.Presentation.Scenes3D.VisuManager.VisuManager) VisuManagerVolumeProjection;

    protected abstract Scene Scene { get; }

    /// <summary>
    /// Created once on first access and then reused; the model is cast with "as", so a model of
    /// another type reaches the factory as null.
    /// </summary>
    protected override IAnnotationWpfFactory AnnotationWpfAdapterFactory =>
        _annotationWpfAdapterFactory ??= new ProjectionWpfAnnotationFactory(
            ((IViewModel<IMediaFrameModel>) ViewModel).Model as IMediaFrameVolSliceProjection, this,
            new Tools.Extensions.NotifyPropertyChanged.NotifyPropertyChangedListenerFactory());


    internal abstract VisuManagerVolumeProjection VisuManagerVolumeProjection { get; }

    protected static void OnVolumeChanged(DependencyObject view, DependencyPropertyChangedEventArgs eventArgs)
    {
        var viewInstance = (MediaFrameViewVolSliceProjection) view;
        var newVolumeAdapter = (IVolumeModelAdapter) eventArgs.NewValue;

        if (viewInstance == null)
            return;

        // Clearing the volume does nothing, so the scene and manager keep their previous state.
        if (newVolumeAdapter == null)
            return;

        viewInstance.OnVolumeChangedInternal(newVolumeAdapter, (IVolumeModelAdapter) eventArgs.OldValue);
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs eventArgs)
    {
        var slice = (((IViewModel<IMediaFrameModel>) ViewModel).Model as IMediaFrameVolSliceProjection).EffectiveSlice;
        var matrix = slice.GetToWorldTransformation();
        // Inverting the slice's to-world matrix gives a world-to-slice transform, which the scene
        // uses to project the region of interest into this view.
        matrix.Invert();

        var roiBoundingBox = new Rect();
        var projectedRoiBoundingBox = new Rect();
        Scene.CalculateProjectedRoiBoundingBox(out roiBoundingBox, out projectedRoiBoundingBox, matrix);

        // The annotation interaction starts only when the active interaction is a widget
        // annotation and the pointer lies inside the projected box.
        if (Interaction is WidgetAnnotationInteraction widgetAnnotationInteraction &&
            projectedRoiBoundingBox.Contains(eventArgs.GetPosition(this)))
        {
            _widgetAnnotationHelper.StartInteraction(widgetAnnotationInteraction);
        }

        // The base handler runs whether or not an annotation interaction was started.
        base.OnPreviewMouseLeftButtonDown(eventArgs);
    }

    /// <summary>
    /// Focus point changes are ignored in this view, and the base implementation is not called.
    /// </summary>
    protected override void OnFocusPointChanged(IFenterixFocusPoint oldFocusPoint, IFenterixFocusPoint newFocusPoint)
    {
    }


    protected virtual void OnVolumeChangedInternal(IVolumeModelAdapter newVolumeAdapter,
        IVolumeModelAdapter? oldVolumeAdapter)
    {
        // The extent is refreshed before the id check, so it is updated even when the same volume
        // is set again.
        Scene.SceneExtent = new SceneExtent(((IDataAdapter<IVolumeModel>) Volume).Data.Extent,
            ((IViewModel<IMediaFrameModel>) ViewModel).Model.Radius);

        var volumeScan = AccessHelper<VolumeScan>.AccessInternalData(newVolumeAdapter);

        // With no old adapter the old id becomes -1; for example, old id 7 and new id 7 returns
        // here, so the volume and lookup table are not reset.
        if (ObjectExtensions.GetValueOrDefault(oldVolumeAdapter,
                adapter => ((IDataAdapter<IVolumeModel>) adapter).Data.Id, -1) ==
            ((IDataAdapter<IVolumeModel>) newVolumeAdapter).Data.Id)
            return;

        VisuManagerVolumeProjection.SetVolume(volumeScan);

        SetInitialLut();
    }
}
