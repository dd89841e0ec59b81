/*
 * Hosts a raster image in a 2D scene and draws it through a raster image visu manager. The first
 * non-null view model builds the scene from its model, and then the visu manager and the
 * annotation adapter factory; these stay null until then. A new RasterImage sizes the scene extent
 * from its pixel counts and pixel sizes, then hands the bitmap to the visu manager, and a new LUT
 * forwards its data to the same manager. Both property callbacks dereference the scene and visu
 * manager, so the data context must hold a view model before either property changes. A left press
 * inside the projected viewport box starts a widget annotation interaction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System.Windows.Threading;
using Evvovik.Quatato.Domain;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using System.Windows.Input;
using Evvovik.Quatato.UI;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Business.MediaManagement.Interaction;
using Evvovik.Quatato.Utilities;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Scenes;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>
    /// Declares that the control template is expected to contain a Border named PART_Workspace.
    /// </summary>
    [TemplatePart(Name = "PART_Workspace", Type = typeof(Border))]
    public sealed class MediaFrameRasterImageView : MediaFrameViewBase, IMediaFrameRasterImageView
    {
        #region Dependency Properties (static)

        /// <summary>
        /// Using a DependencyProperty as the backing store for Image source.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty RasterImageProperty =
            VelnoLin.Tools.DependencyPropertyUtil.Register<IFenterixRasterImage, MediaFrameRasterImageView>(v => v.RasterImage, OnBitmapSourceChanged);

        /// <summary>
        /// Identifies the LUT dependency property.
        /// </summary>
        public static readonly DependencyProperty LUTProperty = DependencyProperty.Register("LUT", typeof(LUTWrapper), typeof(MediaFrameRasterImageView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnLUTChanged));

        /// <summary>
        /// One logger shared by every instance, used by the static RasterImage callback.
        /// </summary>
        private static readonly ILogger StaticLogger = LoggerService.GetInstance().GetLogger(typeof(MediaFrameRasterImageView));

        #endregion

        #region Private Members

        /// <summary>
        /// Created in OnDataContextChanged and null before that; also returned by the VisuManager
        /// override.
        /// </summary>
        private VisuManagerRasterImage _visuManager;

        /// <summary>
        /// Null until the first non-null view model arrives; its non-null state is also the guard
        /// that keeps the scene from being built twice.
        /// </summary>
        private Scene2D _scene2D;

        /// <summary>
        /// Assigned only outside design mode, so it stays null in the designer.
        /// </summary>
        private readonly WidgetAnnotationHelper _widgetAnnotationHelper;

        /// <summary>
        /// Makes a second Dispose call return at once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Assigned only outside design mode; returned by AnnotationWpfAdapterFactory.
        /// </summary>
        private readonly IAnnotationWpfFactory _annotationWpfFactory;

        #endregion

        #region Constructors

        static MediaFrameRasterImageView()
        {
            // Makes WPF look up the theme style keyed by this type instead of the base type's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaFrameRasterImageView), new FrameworkPropertyMetadata(typeof(MediaFrameRasterImageView)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameRasterImageView"/> class.
        /// </summary>
        public MediaFrameRasterImageView()
        {
            // In the designer the constructor stops here, leaving SceneViewObj, the WPF annotation
            // factory and the widget helper unset.
            if (DesignTime.IsInDesignMode)
            {
                return;
            }

            // Must exist before OnDataContextChanged, which assigns it as the scene's render
            // device.
            SceneViewObj = new SceneView();

            _annotationWpfFactory = new RasterImageViewWpfAnnotationFactory();

            _widgetAnnotationHelper = new WidgetAnnotationHelper(this, new AnnotationModelFactory(new ColorProvider()));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The scene is null when no view model was ever set, hence the null-conditional call.
            _scene2D?.Dispose();

            // Runs whether or not disposing is true, after the scene has been disposed.
            SceneViewObj.Shutdown();

            _disposed = true;

            // The base class cleans up last, after this class has released its scene and view.
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Use this property to set a bitmap to display.
        /// </summary>
        /// <value>The image.</value>
        public IFenterixRasterImage RasterImage
        {
            get { return (IFenterixRasterImage)GetValue(RasterImageProperty); }
            set { SetValue(RasterImageProperty, value); }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the LUT.
        /// </summary>
        /// <value>
        /// The LUT.
        /// </value>
        public LUTWrapper LUT
        {
            get
            {
                return (LUTWrapper)GetValue(LUTProperty);
            }
            set
            {
                SetValue(LUTProperty, value);
            }
        }

        /// <summary>
        /// Null until the first view model has been set.
        /// </summary>
        protected override VelnoLin.Presentation.Scenes3D.VisuManager.VisuManager VisuManager => _visuManager;

        /// <value>The Quatato 2D annotation adapter factory.</value>
        protected override IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory
        {
            get
            {
                // Null until OnDataContextChanged creates it.
                return _annotationQuatatoAdapterFactory;
            }
        }

        protected override IAnnotationWpfFactory AnnotationWpfAdapterFactory => _annotationWpfFactory;

        #endregion

        #region Overrides

        /// <summary>
        /// Assigned once in OnDataContextChanged, together with the scene.
        /// </summary>
        private IAnnotationAdapterFactory _annotationQuatatoAdapterFactory;

        /// <summary>
        /// Called when [preview mouse left button down].
        /// </summary>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Rect roiBB = default(Rect);
            Rect viewportBB = default(Rect);

            // Projects with the identity matrix; only the viewport box is used below, and the ROI
            // box is discarded.
            _scene2D.CalculateProjectedRoiBoundingBox(out roiBB, out viewportBB, Matrix3D.Identity);

            // Other interaction types skip the helper and go straight to the base handler.
            if (Interaction is WidgetAnnotationInteraction widgetAnnotationInteraction)
            {
                // The press position, relative to this control, must fall inside the projected
                // viewport, so presses on empty margins start nothing.
                if (viewportBB.Contains(e.GetPosition(this)))
                {
                    _widgetAnnotationHelper.StartInteraction(widgetAnnotationInteraction);
                }
            }
            // Runs in every case, so the base preview handling still sees the event after the
            // helper has started.
            base.OnPreviewMouseLeftButtonDown(e);
        }


        /// <summary>
        /// Called when the focus point is changed.
        /// </summary>
        /// <param name="oldFocusPoint">old focus point.</param>
        /// <param name="newFocusPoint">new focus point.</param>
        protected override void OnFocusPointChanged(IFenterixFocusPoint oldFocusPoint, IFenterixFocusPoint newFocusPoint)
        {
            // do nothing, there is no focus point for a raster image view.
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            // The scene, visu manager and annotation adapter factory are created once, for the first view model.
            if (ViewModel == null || _scene2D != null)
                return;

            // The view model's Model must implement IMediaFrameRasterImageModel, and the view
            // model must implement IAnnotationAdapterFactoryCreator, or these casts throw.
            _scene2D = new FenterixSceneRasterImage((IMediaFrameRasterImageModel)ViewModel.Model);
            _scene2D.RenderDevice = SceneViewObj;
            // Needs the scene before it, and takes the view model's progress manager.
            _visuManager = new VisuManagerRasterImage(_scene2D, ViewModel.GetProgressManager());
            _annotationQuatatoAdapterFactory = new Scene2DAnnotationAdapterFactory(_scene2D, ((IAnnotationAdapterFactoryCreator)ViewModel).AnnotationAdapterDIArgsFactory);
        }

        #endregion

        #region Dependency Property CallBacks (static)

        private static void OnBitmapSourceChanged(object viewport, object oldValue, object newValue)
        {
            // Debug log of both values, written for every change, including a change to null.
            StaticLogger.DebugFormat(string.Format("OnBitmapSourceChanged called: New: {0}, Old: {1}", newValue, oldValue));
            // A null value changes nothing, so the scene keeps its previous extent and bitmap.
            if (newValue != null)
            {

                var viewer = (MediaFrameRasterImageView)viewport;
                // update the scene extent
               var imageHeightInPixelDimension = ((IFenterixRasterImage)newValue).Header.PixelHeight * ((IFenterixRasterImage)newValue).PixelSizeY.Value;
                var imageWidthInPixelDimension = ((IFenterixRasterImage)newValue).Header.PixelWidth * ((IFenterixRasterImage)newValue).PixelSizeX.Value;
                
                // The extent is set before the bitmap, so the scene already has its new size when
                // the visu manager gets the image.
                viewer._scene2D.SceneExtent = new SceneExtent(imageWidthInPixelDimension, imageHeightInPixelDimension);
                viewer._visuManager.SetBitmap((IFenterixRasterImage)newValue);
                // Asks WPF to measure the scene view again for the new extent.
                viewer.SceneViewObj.InvalidateMeasure();
            }
        }

        private static void OnLUTChanged(object view, DependencyPropertyChangedEventArgs e)
        {
            // A sender of another type is ignored.
            var viewer = view as MediaFrameRasterImageView;
            if (viewer == null)
            {
                return;
            }
            var lut = (LUTWrapper)e.NewValue;
            // A null wrapper passes a null LUT to the visu manager.
            viewer._visuManager.LUT = lut?.Data;
        }
        #endregion
    }
}
