using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A CAD/CAM mesh of a case in the 3D scene, with its display settings. Plain: nothing draws it, as the
    /// Direct3D renderer is not rebuilt.
    /// </summary>
    public class SceneModelCadCamMeshAdapter : SceneModel<Scene3DVolumetric>
    {
        public SceneModelCadCamMeshAdapter(SceneModelConfig<Scene3DVolumetric> config, Mesh mesh, int id)
            : base(config)
        {
            Mesh = mesh;
            ID = id;
            Visible = true;
        }

        public Mesh Mesh { get; }

        public int ID { get; }

        public double Opacity { get; set; }

        public bool SwapNormals { get; set; }

        public bool SwapVertexOrdering { get; set; }

        public bool UseTexture { get; set; }

        public Vector3D Color { get; set; }

        public bool Visible { get; set; }

        protected override void OnActivate()
        {
        }
    }

    /// <summary>
    /// The meshes of a CAD/CAM case in the 3D scene, which the user rotates together, and the one selected.
    /// Plain: the rotation handles are not drawn, as the Direct3D renderer is not rebuilt.
    /// </summary>
    public class SceneModelMeshesCase
    {
        private readonly List<SceneModelCadCamMeshAdapter> _meshes = new List<SceneModelCadCamMeshAdapter>();

        public IReadOnlyList<SceneModelCadCamMeshAdapter> Meshes => _meshes;

        /// <summary>
        /// The ID of the selected mesh; -1 when none is selected.
        /// </summary>
        public int SelectedMeshID { get; private set; } = -1;

        public bool IsRotationControlActive { get; private set; }

        public void AddRotatableMesh(SceneModelCadCamMeshAdapter mesh)
        {
            _meshes.Add(mesh);
        }

        public void SetSelectedMeshID(int id)
        {
            SelectedMeshID = id;
        }

        public void ActivateRotationControl()
        {
            IsRotationControlActive = true;
        }
    }
}
