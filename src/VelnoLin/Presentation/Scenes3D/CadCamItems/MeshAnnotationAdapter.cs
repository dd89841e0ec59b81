/*
 * Binds one mesh annotation model to a 3D scene. The constructor builds a scene mesh from the
 * annotation's mesh, registers it with the meshes case as rotatable, activates it, and then
 * subscribes to the annotation's property changes so each change is pushed onto the scene model.
 * Initial values are copied once at the end of construction. Selection is tracked by mesh ID in
 * the meshes case, not on the scene model. Dispose deactivates and disposes the scene model and
 * detaches every listener subscription.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.CadCamItems
{
    public class MeshAnnotationAdapter : IDisposable
    {
        private readonly Scene3DVolumetric _scene;
        INotifyPropertyChangedListener _listener;
        readonly IMeshAnnotationModel _meshAnnotationModel;
        readonly SceneModelCadCamMeshAdapter _sceneModel;
        SceneModelMeshesCase _sceneMeshCase;

        public MeshAnnotationAdapter(Scene3DVolumetric scene, IMeshAnnotationModel meshAnnotationModel, IMeshModelAdapter meshModelAdapter, INotifyPropertyChangedListener listener, SceneModelMeshesCase sceneMeshCase)
        {
            _scene = scene;

            this._meshAnnotationModel = meshAnnotationModel;
            _sceneMeshCase = sceneMeshCase;
            this._listener = listener;
            _sceneModel = CreateSceneModel(scene, meshAnnotationModel, meshModelAdapter);
            _sceneMeshCase.AddRotatableMesh(_sceneModel);
            _sceneModel.Activate();
            // Visibility and selection changes go through the public setters. The other properties
            // are written straight onto the scene model and then re-rendered.
            _listener.Attach<IMeshAnnotationModel, bool>(meshAnnotationModel, x => x.IsVisible, () => this.SetVisibility(meshAnnotationModel.IsVisible));
            _listener.Attach<IMeshAnnotationModel, bool>(meshAnnotationModel, x => x.IsSelected, () => this.SetSelected(meshAnnotationModel.IsSelected));
            listener.Attach<IMeshAnnotationModel, double>(meshAnnotationModel, x => x.Opacity, () => { _sceneModel.Opacity = meshAnnotationModel.Opacity; _scene.RenderScene(); });
            listener.Attach<IMeshAnnotationModel, bool>(meshAnnotationModel, x => x.FlipNormal, () => { _sceneModel.SwapNormals = meshAnnotationModel.FlipNormal; _scene.RenderScene(); });
            listener.Attach<IMeshAnnotationModel, bool>(meshAnnotationModel, x => x.SwapVertexOrdering, () => { _sceneModel.SwapVertexOrdering = meshAnnotationModel.SwapVertexOrdering; _scene.RenderScene(); });
            listener.Attach<IMeshAnnotationModel, bool>(meshAnnotationModel, x => x.UseTexture, () => { _sceneModel.UseTexture = meshAnnotationModel.UseTexture; _scene.RenderScene(); });
            // Each colour byte is divided by 255.0 to map 0–255 onto 0.0–1.0. For example, R = 128
            // gives about 0.502.
            listener.Attach<IMeshAnnotationModel, Color>(meshAnnotationModel, x => x.MeshColor, () => { _sceneModel.Color = new System.Windows.Media.Media3D.Vector3D(meshAnnotationModel.MeshColor.R / 255.0, meshAnnotationModel.MeshColor.G / 255.0, meshAnnotationModel.MeshColor.B / 255.0); _scene.RenderScene(); });
            // Runs after the subscriptions are attached and copies the current model values
            // without calling RenderScene.
            InitializeSceneModels();
        }

        private void InitializeSceneModels()
        {           
            _sceneModel.Opacity = _meshAnnotationModel.Opacity;
            _sceneModel.UseTexture = _meshAnnotationModel.UseTexture;
            _sceneModel.Color = new System.Windows.Media.Media3D.Vector3D(_meshAnnotationModel.MeshColor.R / 255.0, _meshAnnotationModel.MeshColor.G / 255.0, _meshAnnotationModel.MeshColor.B / 255.0);
            _sceneModel.Visible = _meshAnnotationModel.IsVisible;
            // At startup the single FlipNormal value sets both SwapNormals and SwapVertexOrdering.
            FlipMeshNormal(_meshAnnotationModel.FlipNormal);
        }

        /// <summary>
        /// Initializes the adapter with the annotation's mesh model, then reads its internal mesh
        /// through AccessHelper. It wraps that mesh in a scene model keyed by the annotation ID and
        /// targeted at the scene's surface mesh renderers.
        /// </summary>
        private static SceneModelCadCamMeshAdapter CreateSceneModel(Scene3DVolumetric scene, IMeshAnnotationModel meshAnnotationModel, IMeshModelAdapter meshModelAdapter)
        {
            meshModelAdapter.Initialize(meshAnnotationModel.MeshModel);
            var mesh = AccessHelper<Evvovik.Quatato.Domain.Mesh>.AccessInternalData(meshModelAdapter);
            var model = new SceneModelCadCamMeshAdapter(new SceneModelConfig<Scene3DVolumetric>(scene), mesh, meshAnnotationModel.ID);
            model.TargetRendererGroup = scene.RendererGroup.SurfaceRendererGroup.MeshRenderers;
            model.EnableInteracting = true;
            model.Opacity = meshAnnotationModel.Opacity;
            return model;
        }

        public void SetVisibility(bool visibility)
        {
            _sceneModel.Visible = visibility;
            _scene.RenderScene();
        }

        public void SetSelected(bool isSelected)
        {
            // Dispose nulls the meshes case, so selection callbacks that arrive later do nothing.
            if (_sceneMeshCase is null)
                return;

            if (!isSelected)
            {
                // Deselecting writes -1 to the case's selected ID, whichever mesh was selected
                // before.
                _sceneMeshCase.SetSelectedMeshID(-1);
                return;
            }

            _sceneMeshCase.SetSelectedMeshID(_meshAnnotationModel.ID);
        }

        /// <summary>
        /// The meshes case and scene model are released only when disposing is true. The listener
        /// is detached on both paths and then nulled.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _sceneMeshCase = null;
                if (_sceneModel != null)
                {
                    _sceneModel.Deactivate();
                    _sceneModel.Dispose();
                }
            }

            if (_listener != null)
            {
                _listener.DetachAll();
                _listener = null;
            }
        }

        /// <summary>
        /// Passes true so the scene model is released together with the listener subscriptions.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets both flags from the one value and does not re-render the scene itself.
        /// </summary>
        public void FlipMeshNormal(bool flip)
        {
            _sceneModel.SwapNormals = flip;
            _sceneModel.SwapVertexOrdering = flip;
        }
    }
}
