/*
 * Mirrors a free-hand annotation into a 3D scene as a scene model built from the annotation's
 * anchor positions and pen settings. Once built, it listens for anchor changes, swaps in the new
 * point list and re-renders; deactivation shuts down the scene model before the base adapter.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public sealed partial class FreeHandAnnotation3DSceneAdapter : AnnotationAdapter<IFreeHandAnnotationModel>
    {
        private readonly Scene3D _scene;
        private readonly SceneModelFreeHand3D _sceneModel;

        public FreeHandAnnotation3DSceneAdapter(Scene3D scene, IFreeHandAnnotationModel annotation, AnnotationAdapterDIArgs diArgs)
            : base(annotation, diArgs)
        {
            _scene = scene;
            Pen pen = new Pen(annotation.Color, annotation.Style, annotation.Thickness);
            // Anchors are projected to a fresh list of positions, and the model starts visible
            // unless the annotation is hidden.
            _sceneModel = new SceneModelFreeHand3D(new SceneModelConfig<Scene3D>(scene), annotation.MediaAnchors.Select(anchor => anchor.Position).ToList(), pen)
            {
                IsVisible = !annotation.IsHidden
            };
            _sceneModel.Activate();
            // Attached after _sceneModel is assigned, so UpdatePoints never sees it null.
            AttachChangeListener();
        }

        public override void SetVisibility(bool visibility)
        {
            _sceneModel.IsVisible = visibility;
            _scene.RenderScene();
        }

        /// <summary>
        /// Selection changes leave the scene unchanged.
        /// </summary>
        public override void SetSelected(bool isSelected)
        {
        }

        public override void OnDeactivateOverride()
        {
            _sceneModel.Deactivate();
            base.OnDeactivateOverride();
        }

        private void AttachChangeListener()
        {
            Listener.Attach(Annotation, x => x.MediaAnchors, UpdatePoints);
        }

        private void UpdatePoints()
        {
            // The whole point list is replaced on each change, then rendered so it shows at once.
            _sceneModel.Points = Annotation.MediaAnchors.Select(anchor => anchor.Position).ToList();
            _scene.RenderScene();
        }
    }
}
