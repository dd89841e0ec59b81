/*
 * Shows an anchored annotation as a free-hand drawing in a 2D scene. The constructor builds a pen
 * from the annotation's color, style and thickness, creates the scene model from the anchor
 * positions, activates it, then subscribes to anchor changes. Anchor or visibility changes update
 * the scene model and re-render the scene.
 */
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModels;
using Evvovik.Quatato.Utilities;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Common;
using System.Windows.Ink;
using VelnoLin.Business.MediaManagement.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class FreeHandAnnotation2DSceneAdapter : AnnotationAdapter<IAnchoredAnnotationModel>
    {
        private readonly Scene2D _scene;
        private readonly SceneModelFreeHandScene2D _sceneModel;

        public FreeHandAnnotation2DSceneAdapter(Scene2D scene, IAnchoredAnnotationModel annotation, AnnotationAdapterDIArgs diArgs) : base(annotation, diArgs)
        {
            _scene = scene;

            var pen = new Pen(annotation.Color, annotation.Style, annotation.Thickness);
            // Anchor positions go into a new list in anchor order, so the drawn path follows the
            // order of MediaAnchors.
            _sceneModel = new SceneModelFreeHandScene2D(new SceneModelConfig<Scene2D>(scene), annotation.MediaAnchors.Select(anchor => anchor.Position).ToList(), pen)
            {
                IsVisible = !annotation.IsHidden
            };

            _sceneModel.Activate();
            // The listener is attached last, once the scene model exists, because UpdatePoints
            // writes to it.
            AttachChangeListener();
        }

        public override void OnDeactivateOverride()
        {
            _sceneModel.Deactivate();
            base.OnDeactivateOverride();
        }

        public override void SetVisibility(bool visibility)
        {
            _sceneModel.IsVisible = visibility;
            _scene.RenderScene();
        }

        public override void SetSelected(bool isSelected)
        {

        }

        private void AttachChangeListener()
        {
            Listener.Attach(Annotation, x => x.MediaAnchors, UpdatePoints);
        }

        private void UpdatePoints()
        {
            // The whole point list is rebuilt from the anchors on each change rather than edited
            // in place.
            _sceneModel.Points = Annotation.MediaAnchors.Select(anchor => anchor.Position).ToList();
            _scene.RenderScene();
        }
    }
}
