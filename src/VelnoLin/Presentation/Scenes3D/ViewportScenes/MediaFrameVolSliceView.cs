/*
 * Shows a thin slice of a volume projection in a 2D box-ROI scene. The first non-null view model
 * builds the scene from its model, and then a thin slice projection visu manager and a 2D
 * annotation adapter factory; the base class reaches these through the Scene,
 * VisuManagerVolumeProjection and AnnotationQuatatoAdapterFactory overrides. For this type the
 * FocusPoint property defaults to a box ROI focus point. Disposing releases the scene and resets
 * the Direct3D device before the base cleans up.
 */
using System;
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
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions.Color;
using Evvovik.Quatato.UI;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Scenes;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>
    /// Declares that the control template is expected to contain a Border named PART_Workspace.
    /// </summary>
    [TemplatePart(Name = "PART_Workspace", Type = typeof(Border))]
    public class MediaFrameVolSliceView : MediaFrameViewVolSliceProjection, IMediaFrameVolSliceView
    {
        #region Constructors

        static MediaFrameVolSliceView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaFrameVolSliceView), new FrameworkPropertyMetadata(typeof(MediaFrameVolSliceView)));
            // The metadata default is one BoxRoiFocusPoint object, shared by every instance that
            // has no FocusPoint set of its own.
            FocusPointProperty.OverrideMetadata(typeof(MediaFrameVolSliceView), new FrameworkPropertyMetadata(new BoxRoiFocusPoint()));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameVolSliceView"/> class.
        /// </summary>
        public MediaFrameVolSliceView()
        {
            // In the designer no SceneView is created.
            if (DesignTime.IsInDesignMode)
            {
                return;
            }
            Initialize();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Makes a repeated Dispose a no-op.
            if (_disposed)
                return;

            // Scene disposal and the device reset run only for explicit disposal; _disposed is set
            // either way.
            if(disposing)
            {
                _scene2D?.Dispose();

                // Resets the device through the static RenderEngineDX.D3DConfig once this view's
                // scene has been disposed.
                RenderEngineDX.D3DConfig.ResetDevice();

                Logger.Info("Dispose MediaFrameVolSliceView");
            }

            _disposed = true;

            base.Dispose(disposing);
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null until the first view model has been set.
        /// </summary>
        internal override VisuManagerVolumeProjection VisuManagerVolumeProjection => _visuManager;

        /// <summary>
        /// Gets the Quatato scene annotation adapter factory.
        /// </summary>
        /// <value>The 3D scene annotation adapter factory.</value>
        protected override IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory
        {
            get
            {
                return _annotationQuatatoAdapterFactory;
            }
        }

        /// <summary>
        /// Gets the scene.
        /// </summary>
        protected override Scene Scene => _scene2D;

        #endregion

        #region Private Members

        /// <summary>
        /// Declared as Scene2DSlice but holds a FenterixBoxRoiScene; its non-null state also keeps
        /// the scene from being built twice.
        /// </summary>
        private Scene2DSlice _scene2D;

        /// <summary>
        /// Created from the scene in OnDataContextChanged.
        /// </summary>
        private VisuManagerThinSliceProjection _visuManager;

        private IAnnotationAdapterFactory _annotationQuatatoAdapterFactory;
        private bool _disposed = false;

        #endregion

        private void Initialize()
        {
            // Must exist before OnDataContextChanged, which assigns it as the scene's render
            // device.
            SceneViewObj = new SceneView();
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            // The scene, visu manager and annotation adapter factory are created once, for the first view model.
            if (ViewModel == null || _scene2D != null)
                return;

            // The view model's Model must implement IMediaFrameVolSliceProjection, and the view
            // model must implement IAnnotationAdapterFactoryCreator, or these casts throw.
            _scene2D = new FenterixBoxRoiScene((IMediaFrameVolSliceProjection)ViewModel.Model);
            _scene2D.RenderDevice = SceneViewObj;
            // Unlike the raster image view, this visu manager is given only the scene, with no
            // progress manager.
            _visuManager = new VisuManagerThinSliceProjection(_scene2D);
            _annotationQuatatoAdapterFactory = new Scene2DAnnotationAdapterFactory(_scene2D, ((IAnnotationAdapterFactoryCreator)ViewModel).AnnotationAdapterDIArgsFactory);
        }
    }
}
