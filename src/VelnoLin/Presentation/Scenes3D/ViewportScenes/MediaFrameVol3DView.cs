/*
 * Shows a volume scan and optional meshes in a WPF 3D scene by turning dependency-property changes
 * into calls on a VisuManager3DScene that drives the scene. The static constructor registers the
 * properties and their change callbacks. OnDataContextChanged creates the scene, the visualization
 * manager and the annotation adapter factory once a matching view model is present; most callbacks
 * use _visuManager and _scene3D directly, so they rely on that step having run first. A volume
 * change copies gray-value references into one shared VolumeDataProperties, builds a LutManager
 * from bone rendering settings and passes the scan to the manager, and transfer-function and
 * bone-shift changes later update those same properties and the LUT. Dispose releases the scene,
 * render device and volume, then resets the Direct3D device, either at once or through the
 * dispatcher.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using Evvovik.Quatato.Visualization.CommonCli.DataTypes;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.CadCam;
using VelnoLin.Presentation.Scenes3D.CadCamItems;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Presentation.Scenes3D.Scenes;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>
    /// Represents a 3D-viewing plane with standard 3D-ray-casting volume renderings.
    /// </summary>
    [TemplatePart(Name = "PART_Workspace", Type = typeof(Border))]
    public sealed partial class MediaFrameVol3DView : MediaFrameViewVolProjection, IMediaFrameVol3DView
    {
        /// <summary>
        /// Assigned in the static constructor: three are registered through DependencyPropertyUtil
        /// from getter expressions, the rest directly with DependencyProperty.Register.
        /// </summary>
        public static readonly DependencyProperty CadCamMeshesCaseProperty;
        public static readonly DependencyProperty MeshProperty;
        public static readonly DependencyProperty MeshOpacityProperty;
        public static readonly DependencyProperty RotationProperty;
        public static readonly DependencyProperty BoneValueShiftProperty;
        public static readonly DependencyProperty ClippingPlaneProperty;
        public static readonly DependencyProperty TransferFunctionProperty;
        /// <summary>
        /// Static, so the static callbacks can log even when they cannot get a usable instance.
        /// </summary>
        private static readonly ILogger StaticLogger = LoggerService.GetInstance().GetLogger(typeof(MediaFrameVol3DView));
        private readonly List<MeshAnnotationAdapter> _cadCamMeshAdapters;
        private readonly INotifyPropertyChangedListenerFactory _listenerFactory;
        /// <summary>
        /// Null until OnDataContextChanged builds it; the property callbacks call it without a null
        /// check.
        /// </summary>
        private VisuManager3DScene _visuManager;
        private Scene3DVolumetric _scene3D;
        /// <summary>
        /// Null until a volume change reaches a valid scan, and replaced by a new instance on each
        /// such change, so the transfer-function and bone-shift paths check for null first.
        /// </summary>
        private LutManager _lutManager;
        /// <summary>
        /// The same instance is passed to VolumeRenderingVisSettings and LutManager in
        /// OnVolumeChanged and is then changed in place by UpdateVolumeDataProperties and
        /// UpdateBoneShiftValue.
        /// </summary>
        private VolumeDataProperties _volumeDataProperties;
        private IAnnotationAdapterFactory _annotationQuatatoAdapterFactory;
        private IAnnotationWpfFactory _scene3DViewWpfAnnotationFactory;
        private SceneModelMeshesCase _sceneMeshCase;
        private MeshesCaseAnnotationAdapter _cadCamCaseAdapter;
        private bool _isDisposed;
        /// <summary>
        /// Set when the STL editor asks for mesh rotation before a scene mesh case exists, and
        /// cleared once activation succeeds.
        /// </summary>
        private bool _rotationControlMustBeActivated;

        /// <summary>
        /// Creates the static constructor for the MediaFrameVol3DView class and sets the default style and FocusPoint.
        /// </summary>
        static MediaFrameVol3DView()
        {
            // One parameter expression shared by the three getter lambdas below.
            var view = Expression.Parameter(typeof(MediaFrameVol3DView), "view");
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaFrameVol3DView),
                new FrameworkPropertyMetadata(typeof(MediaFrameVol3DView)));
            // Only adds the OnVolumeChanged callback to the inherited Volume property.
            VolumeProperty.OverrideMetadata(typeof(MediaFrameVol3DView),
                new PropertyMetadata(OnVolumeChanged));
            // Looks up the compiled getter by the name "get_" plus the property name and wraps it
            // in a lambda, so the helper can find the property and link the callback.
            CadCamMeshesCaseProperty = DependencyPropertyUtil.Register<IMeshesCaseAnnotationModel, MediaFrameVol3DView>(
                Expression.Lambda<Func<MediaFrameVol3DView, IMeshesCaseAnnotationModel>>(Expression.Property(view, typeof(MediaFrameVol3DView).GetMethod("get_" + nameof(CadCamMeshesCase))!), view),
                OnCadCamMeshesCaseChanged);
            MeshProperty = DependencyPropertyUtil.Register<IMeshModelAdapter, MediaFrameVol3DView>(
                Expression.Lambda<Func<MediaFrameVol3DView, IMeshModelAdapter>>(Expression.Property(view, typeof(MediaFrameVol3DView).GetMethod("get_" + nameof(Mesh))!), view),
                OnMeshChanged);
            // Default 1.0 means a new mesh is fully opaque until a binding changes it.
            MeshOpacityProperty = DependencyProperty.Register("MeshOpacity", typeof(double), typeof(MediaFrameVol3DView),
                new PropertyMetadata(1.0, OnMeshOpacityChanged));
            // Default 0 leaves BoneGrayValue equal to the volume's DefaultBoneGrayValue.
            BoneValueShiftProperty = DependencyProperty.Register("BoneValueShift", typeof(double), typeof(MediaFrameVol3DView),
                new PropertyMetadata(0.0, OnBoneValueShiftChanged));
            // No change callback, so changing Rotation has no effect inside this class.
            RotationProperty = DependencyProperty.Register("Rotation", typeof(Vector3D), typeof(MediaFrameVol3DView),
                new PropertyMetadata(new Vector3D()));
            ClippingPlaneProperty = DependencyProperty.Register(nameof(ClippingPlane), typeof(OrientedRectangle),
                typeof(MediaFrameVol3DView), new PropertyMetadata(new OrientedRectangle(), OnClippingPlaneChanged));
            TransferFunctionProperty = DependencyPropertyUtil.Register<ITransferFunctionModel, MediaFrameVol3DView>(
                Expression.Lambda<Func<MediaFrameVol3DView, ITransferFunctionModel>>(Expression.Property(view, typeof(MediaFrameVol3DView).GetMethod("get_" + nameof(TransferFunction))!), view),
                OnTransferFunctionChanged);
            FocusPointProperty.OverrideMetadata(typeof(MediaFrameVol3DView),
                new FrameworkPropertyMetadata(new BoxRoiFocusPoint()));
            // The default NoSpecificInteraction is also the value that lets context menus open in
            // OnContextMenuOpening.
            InteractionProperty.OverrideMetadata(typeof(MediaFrameVol3DView),
                new PropertyMetadata(new NoSpecificInteraction(), OnInteractionChanged));
        }

        /// <summary>
        /// Creates a new instance of the MediaFrameVol3DView class.
        /// </summary>
        public MediaFrameVol3DView()
        {
            // The designer gets no SceneView, so nothing is rendered there.
            if (!DesignTime.IsInDesignMode)
            {
                InitializeScene();
            }
            // These fields are assigned after InitializeScene; that call only creates the
            // SceneView and does not read them.
            _listenerFactory = new NotifyPropertyChangedListenerFactory();
            _cadCamMeshAdapters = new List<MeshAnnotationAdapter>();
            _rotationControlMustBeActivated = false;
            _volumeDataProperties = new VolumeDataProperties();
            _cadCamCaseAdapter = null;
        }

        public IMeshesCaseAnnotationModel? CadCamMeshesCase
        {
            get
            {
                return (IMeshesCaseAnnotationModel)GetValue(CadCamMeshesCaseProperty);
            }
            set
            {
                SetValue(CadCamMeshesCaseProperty, value);
            }
        }
        public IMeshModelAdapter? Mesh
        {
            get
            {
                return (IMeshModelAdapter)GetValue(MeshProperty);
            }
            set
            {
                SetValue(MeshProperty, value);
            }
        }
        public double MeshOpacity
        {
            get
            {
                return (double)GetValue(MeshOpacityProperty);
            }
            set
            {
                SetValue(MeshOpacityProperty, value);
            }
        }
        public double BoneValueShift
        {
            get
            {
                return (double)GetValue(BoneValueShiftProperty);
            }
            set
            {
                SetValue(BoneValueShiftProperty, value);
            }
        }
        public Vector3D Rotation
        {
            get
            {
                return (Vector3D)GetValue(RotationProperty);
            }
            set
            {
                SetValue(RotationProperty, value);
            }
        }

        public ITransferFunctionModel? TransferFunction
        {
            get
            {
                return (ITransferFunctionModel?)GetValue(TransferFunctionProperty);
            }
            set
            {
                SetValue(TransferFunctionProperty, value);
            }
        }

        public OrientedRectangle ClippingPlane
        {
            get
            {
                return (OrientedRectangle)GetValue(ClippingPlaneProperty);
            }
            set
            {
                SetValue(ClippingPlaneProperty, value);
            }
        }

        /// <summary>
        /// Null both when no view model is set and when the base view model is of another type.
        /// </summary>
        public new IMediaFrameVol3DViewModel? ViewModel => base.ViewModel as IMediaFrameVol3DViewModel;

        protected override VisuManager.VisuManager VisuManager => _visuManager;
        protected override IAnnotationAdapterFactory? AnnotationQuatatoAdapterFactory => _annotationQuatatoAdapterFactory;
        protected override IAnnotationWpfFactory? AnnotationWpfAdapterFactory
        {
            get
            {
                // Created on first access and then reused; the null-forgiving operator means this
                // must not run before a suitable ViewModel is set.
                _scene3DViewWpfAnnotationFactory ??= new Scene3DViewWpfAnnotationFactory(ViewModel!.Model, new NotifyPropertyChangedListenerFactory());
                return _scene3DViewWpfAnnotationFactory;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the scene and the device are released only
            // once.
            if (_isDisposed)
            {
                return;
            }

            Logger.Info("Dispose MediaFrame3D called, going to release unmanaged resources.");
            var resetDeviceAction = new Action(() => RenderEngineDX.D3DConfig.ResetDevice());
            if (disposing)
            {
                // Order on the managed path: scene, then render device, then volume, then the
                // device reset.
                _scene3D?.Dispose();
                SceneViewObj?.Shutdown();
                Volume?.Dispose();
                resetDeviceAction();
            }
            else
            {
                // Finalizer path: managed objects are left alone and the device reset is only
                // queued on the dispatcher.
                Dispatcher.BeginInvoke(resetDeviceAction);
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs eventArgs)
        {
            // Marking the event handled stops the context menu while any specific interaction,
            // such as the STL editor, is active.
            eventArgs.Handled = Interaction is not NoSpecificInteraction;
        }

        /// <summary>
        /// Left empty on purpose, so focus-point changes have no effect in this view.
        /// </summary>
        protected override void OnFocusPointChanged(IFenterixFocusPoint? oldFocusPoint, IFenterixFocusPoint? newFocusPoint)
        {

        }

        /// <summary>
        /// Arguments are typed as object and cast here, so passing anything other than
        /// VolumeDataProperties and IVolumeModelAdapter throws InvalidCastException.
        /// </summary>
        private static void UpdateVolumeDataProperties(object volumeDataProperties, object volumeAdapter)
        {
            ((VolumeDataProperties)volumeDataProperties).DefaultBoneGrayValue =
                ((IVolumeModelAdapter)volumeAdapter).VolumeDefaultBoneValue;
            ((VolumeDataProperties)volumeDataProperties).BoneGrayValue =
                ((IVolumeModelAdapter)volumeAdapter).VolumeBoneReference;
            ((VolumeDataProperties)volumeDataProperties).MaxGrayValue =
                ((IVolumeModelAdapter)volumeAdapter).VolumeMaxGrayValue;
        }

        private static void OnTransferFunctionChanged(MediaFrameVol3DView mediaFrameVol3DView, ITransferFunctionModel? oldValue, ITransferFunctionModel? newValue)
        {
            if (mediaFrameVol3DView._lutManager is not null)
            {
                // A null transfer function clears the LUT to an empty list of control points;
                // otherwise the points are copied into a new list.
                mediaFrameVol3DView._lutManager.ControlPoints = newValue?.ControlPoints.ToList() ?? new List<IControlPointModel>();
            }

            // With no volume there are no gray-value references to refresh, so the LUT keeps its
            // new points without recomputing.
            if (mediaFrameVol3DView.Volume is null)
            {
                return;
            }

            // Takes the references from the current volume again, then applies the bone shift,
            // which recomputes the transfer function.
            UpdateVolumeDataProperties(mediaFrameVol3DView._volumeDataProperties, mediaFrameVol3DView.Volume);
            mediaFrameVol3DView.UpdateBoneShiftValue();
        }

        private static void OnVolumeChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (view is not MediaFrameVol3DView volumeView)
            {
                StaticLogger.Warn("Get OnVolumeChanged but view was null");
                return;
            }

            // A null or non-adapter value clears the volume in the manager and leaves the LUT and
            // the scene extent as they were.
            var volumeAdapter = eventArgs.NewValue as IVolumeModelAdapter;
            if (volumeAdapter is null)
            {
                volumeView._visuManager.SetVolume(null, null, volumeView.VolumeWasSet);
                return;
            }

            // The data properties are refreshed even when no VolumeScan can be taken from the
            // adapter.
            var volumeScan = AccessHelper<VolumeScan>.AccessInternalData<IVolumeModelAdapter>(volumeAdapter);
            UpdateVolumeDataProperties(volumeView._volumeDataProperties, volumeAdapter);
            if (volumeScan is null)
            {
                volumeView._visuManager.SetVolume(null, null, volumeView.VolumeWasSet);
                return;
            }

            // The scene extent can only grow; if the current radius is 50 and the volume gives 30,
            // the 50 extent stays.
            volumeView._scene3D.SceneExtent = volumeView.GetMaximumSceneExtent(new SceneExtent(volumeAdapter.Data.Extent, volumeView.ViewModel!.Model.Radius));
            volumeView._visuManager.Clip();
            volumeView.UpdateBoneShiftValue();
            var renderingSettings = new VolumeRenderingVisSettings(volumeView._volumeDataProperties);
            renderingSettings.SetBoneRendering();
            // Built after UpdateBoneShiftValue, so the new LUT starts from the shifted
            // BoneGrayValue; any transfer function already bound is applied to it right away.
            volumeView._lutManager = new LutManager((TFModelVolumeColorRendering)renderingSettings.TFModelColor, volumeView._volumeDataProperties);
            if (volumeView.TransferFunction is not null)
            {
                volumeView._lutManager.ControlPoints = volumeView.TransferFunction.ControlPoints.ToList();
            }

            // A missing old value counts as id -1, so the first volume is sent unless its id is
            // -1; a replacement with the same id, say 5 after 5, refreshes the LUT and extent but
            // is not sent again.
            if ((eventArgs.OldValue as IVolumeModelAdapter).GetValueOrDefault(adapter => adapter.Data.Id, -1) != volumeAdapter.Data.Id)
            {
                StaticLogger.Warn($"Instance {volumeView.InstanceNo}: Setting Volume in VisuManager.");
                volumeView._visuManager.SetVolume(volumeScan, renderingSettings, volumeView.VolumeWasSet);
            }
        }

        /// <summary>
        /// Ignored until a mesh is set; the opacity of a later mesh comes from MeshOpacity in
        /// OnMeshChanged.
        /// </summary>
        private static void OnMeshOpacityChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            var mediaFrameView = (MediaFrameVol3DView)view;
            if (mediaFrameView.Mesh is null || DesignTime.IsInDesignMode)
            {
                return;
            }

            mediaFrameView.Logger.Info("Set Opacity on Mesh to: " + (double)eventArgs.NewValue);
            mediaFrameView._visuManager.SetOpacity(AccessHelper<Mesh>.AccessInternalData<IMeshModelAdapter>(mediaFrameView.Mesh), (double)eventArgs.NewValue);
        }

        /// <summary>
        /// Clearing the mesh to null only logs; nothing is removed from the manager.
        /// </summary>
        private static void OnMeshChanged(object mediaFrameView, object oldValue, object newValue)
        {
            if (newValue == null)
            {
                StaticLogger.Info("Get OnMeshChanged but Mesh was null");
                return;
            }

            var mesh = AccessHelper<Mesh>.AccessInternalData<IMeshModelAdapter>((IMeshModelAdapter)newValue);
            if (mesh == null)
            {
                return;
            }

            // Radius is the largest edge of the mesh bounds; with min (0,0,0) and max (10,20,5) it
            // is 20, giving a cube from -10 to 10 and a minimum radius of 10.
            var vectorMinToMax = mesh.MeshSupplier.Model.Data.ExtendsMax - mesh.MeshSupplier.Model.Data.ExtendsMin;
            var radius = Math.Max(vectorMinToMax.X, Math.Max(vectorMinToMax.Y, vectorMinToMax.Z));
            var bounds = new Rect3D(-radius / 2, -radius / 2, -radius / 2, radius, radius, radius);
            var radiusMin = radius / 2;
            var sceneExtent = ((MediaFrameVol3DView)mediaFrameView).GetMaximumSceneExtent(new SceneExtent(bounds, radiusMin));
            ((MediaFrameVol3DView)mediaFrameView)._scene3D.SceneExtent = sceneExtent;
            ((MediaFrameVol3DView)mediaFrameView)._visuManager.Clip();
            ((MediaFrameVol3DView)mediaFrameView)._visuManager.SetMesh(mesh, ((MediaFrameVol3DView)mediaFrameView).MeshOpacity);
            ((MediaFrameVol3DView)mediaFrameView).Logger.Info("Set mesh on visuManager");
        }

        /// <summary>
        /// A null case only logs; otherwise the mesh adapters are built and lower resolution during
        /// interaction is turned off for this view.
        /// </summary>
        private static void OnCadCamMeshesCaseChanged(object mediaFrameView, object oldValue, object newValue)
        {
            if (newValue is null)
            {
                StaticLogger.Info("Get OnCadCamMeshesCaseChanged but CadCamCase was null");
                return;
            }

            ((MediaFrameVol3DView)mediaFrameView).CreateCadCamMeshAdapters((IMeshesCaseAnnotationModel)newValue);
            ((MediaFrameVol3DView)mediaFrameView)._visuManager.SetLowerResolutionDuringInteraction(false);
        }

        /// <summary>
        /// The handler runs only when the sender really is a MediaFrameVol3DView.
        /// </summary>
        private static void OnInteractionChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            view.InvokeIfTypeIs<MediaFrameVol3DView>(mediaFrame => HandleInterActionChanged(mediaFrame, eventArgs));
        }

        /// <summary>
        /// Clipping is reapplied on every interaction change, while rotation handling changes only
        /// when the new interaction is the STL editor.
        /// </summary>
        private static void HandleInterActionChanged(object mediaFrameVol3DView, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((MediaFrameVol3DView)mediaFrameVol3DView)._visuManager.Clip();
            // Leaving the STL editor does not turn mouse rotation back on here.
            if (eventArgs.NewValue is not STLEditorInteraction)
            {
                return;
            }

            ((MediaFrameVol3DView)mediaFrameVol3DView).ActivateMeshesRotationControl();
            ((MediaFrameVol3DView)mediaFrameVol3DView)._visuManager.DeactivateMouseRotation();
        }

        /// <summary>
        /// A null sender fails the pattern and returns; a sender of any other type makes the cast
        /// throw.
        /// </summary>
        private static void OnClippingPlaneChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            if ((MediaFrameVol3DView)view is not { } mediaFrame)
            {
                return;
            }
            mediaFrame._visuManager.Clip();
        }

        private static void OnBoneValueShiftChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((MediaFrameVol3DView)view).UpdateBoneShiftValue();
        }

        /// <summary>
        /// The result is truncated toward zero: default 1000 with shift 250.7 gives 1250, and shift
        /// -0.5 gives 999.
        /// </summary>
        private void UpdateBoneShiftValue()
        {
            if (_volumeDataProperties is not null)
            {
                _volumeDataProperties.BoneGrayValue = (int)(_volumeDataProperties.DefaultBoneGrayValue + BoneValueShift);
            }

            // A local copy keeps the null check and the call on the same reference.
            var lutManager = _lutManager;
            if (lutManager is null)
            {
                return;
            }
            lutManager.UpdateTransferFunction();
        }

        /// <summary>
        /// Passed to SetVolume as the completion callback; it only logs the logical render time.
        /// </summary>
        private void VolumeWasSet(TimeSpan logicalTime)
        {
            StaticLogger.Info($"Instance {InstanceNo}: VolumeWasSet called. Logical Time of the render request issued by the visu manager: {logicalTime}");
        }

        /// <summary>
        /// Keeps the larger radius; on a tie the current extent is kept.
        /// </summary>
        private SceneExtent GetMaximumSceneExtent(SceneExtent sceneExtent)
        {
            if (sceneExtent.Radius > _scene3D.SceneExtent.Radius)
            {
                return sceneExtent;
            }

            return _scene3D.SceneExtent;
        }

        private void InitializeScene()
        {
            SceneViewObj = new SceneView();
        }

        /// <summary>
        /// The scene is built only once, on the first data context that gives a matching view
        /// model; later changes keep it.
        /// </summary>
        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            if (ViewModel is null || _scene3D is not null)
            {
                return;
            }

            // The configuration switch chooses ray casting over the plain volumetric scene.
            if (PresentationConfiguration.AdvancedRendering)
            {
                _scene3D = new FenterixScene3DRayCasting(ViewModel);
            }
            else
            {
                _scene3D = new FenterixScene3DVolumetric(ViewModel);
            }
            // Starts from the default extent, which GetMaximumSceneExtent later only grows.
            _scene3D.SceneExtent = SceneExtent.DefaultSceneExtent;
            _scene3D.RenderDevice = SceneViewObj;

            _visuManager = new VisuManager3DScene(_scene3D);
            _annotationQuatatoAdapterFactory = new Scene3DAnnotationAdapterFactory(_scene3D, ViewModel.AnnotationAdapterDIArgsFactory);
        }

        /// <summary>
        /// If no mesh case exists yet, the request is stored in _rotationControlMustBeActivated
        /// instead of being dropped.
        /// </summary>
        private void ActivateMeshesRotationControl()
        {
            if (_sceneMeshCase != null)
            {
                _sceneMeshCase.ActivateRotationControl();
            }
            else
            {
                _rotationControlMustBeActivated = true;
                return;
            }

            // A re-render makes the activated rotation control visible before the pending flag is
            // cleared.
            _scene3D.RenderScene();
            _rotationControlMustBeActivated = false;
        }
    }
}
