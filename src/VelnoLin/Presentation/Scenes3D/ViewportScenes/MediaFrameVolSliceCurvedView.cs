/*
 * Hosts a curved-slice viewport that renders a spline ROI scene for a volume slice projection. The
 * static constructor sets the control's default style and makes a fresh SplineRoiFocusPoint the
 * focus point default. The instance constructor creates the SceneView, except in the designer.
 * When the first non-null view model arrives, the scene is built on its model and drawn into that
 * SceneView. The thin-slice visu manager and the annotation adapter factory are then built on that
 * same scene, and the base class reads all three through the overridden properties.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.Scenes;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    [TemplatePart(Name = "PART_Workspace", Type = typeof(System.Windows.Controls.Border))]
    public class MediaFrameVolSliceCurvedView : MediaFrameViewVolSliceProjection
    {
        #region Fields

        private Scene2DSlice _scene2D;

        private VisuManagerThinSliceProjection _visuManager;

        private IAnnotationAdapterFactory _annotationQuatatoAdapterFactory;

        #endregion

        #region Construction

        static MediaFrameVolSliceCurvedView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaFrameVolSliceCurvedView), new FrameworkPropertyMetadata(typeof(MediaFrameVolSliceCurvedView)));
            // A dependency property metadata default is one instance shared by every control of
            // this type that has no local value, so they all start with the same
            // SplineRoiFocusPoint object.
            FocusPointProperty.OverrideMetadata(typeof(MediaFrameVolSliceCurvedView),
                new FrameworkPropertyMetadata(new SplineRoiFocusPoint()));
        }

        public MediaFrameVolSliceCurvedView()
        {
            // In the designer no SceneView is created, and the scene built later would get a null
            // render device.
            if (DesignTime.IsInDesignMode)
                return;

            Initialize();
        }

        #endregion


        /// <summary>
        /// These three properties return null until OnDataContextChanged has run with a non-null
        /// view model.
        /// </summary>
        internal override VisuManagerVolumeProjection VisuManagerVolumeProjection => _visuManager;
        protected override Scene Scene => _scene2D;
        protected override IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory => _annotationQuatatoAdapterFactory;

        #region Functions

        #region Private

        private void Initialize()
        {
            SceneViewObj = new SceneView();
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            // The scene, visu manager and annotation adapter factory are created once, for the first view model.
            if (ViewModel == null || _scene2D != null)
                return;

            // The view model's Model must implement IMediaFrameVolSliceProjection, or this cast
            // throws InvalidCastException.
            _scene2D = new FenterixSplineRoiScene((IMediaFrameVolSliceProjection)ViewModel.Model);
            // SceneViewObj was assigned by the constructor, so the scene draws into the view's own
            // SceneView.
            _scene2D.RenderDevice = SceneViewObj;
            _visuManager = new VisuManagerThinSliceProjection(_scene2D);
            // The view model itself must implement IAnnotationAdapterFactoryCreator, or this cast
            // throws.
            _annotationQuatatoAdapterFactory = new Scene2DAnnotationAdapterFactory(_scene2D, ((IAnnotationAdapterFactoryCreator)ViewModel).AnnotationAdapterDIArgsFactory);
        }

        #endregion

        #endregion
    }
}
