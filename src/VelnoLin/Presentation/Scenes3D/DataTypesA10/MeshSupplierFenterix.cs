using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Domain;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
    /// <summary>
    /// Supplies a mesh of the media store to the engine: its vertices and triangles as a triangle mesh, each vertex
    /// with the mean normal of the triangles it belongs to, and the texture of its (loaded) texture sequence.
    /// </summary>
    internal sealed class MeshSupplierFenterix : IMeshSupplier
    {
        private readonly IMeshModel _meshModel;
        private readonly ITextureSequenceModel _textureSequence;

        /// <summary>The media manager is not needed: both models come loaded.</summary>
        public MeshSupplierFenterix(IMeshModel meshModel, ITextureSequenceModel textureSequence, IMediaManager mediaManager)
        {
            _meshModel = meshModel;
            _textureSequence = textureSequence;
        }

        public GeometricModel<ITriangleMeshCli> Model { get; private set; }

        public BitmapSource Texture { get; private set; }

        public void LoadMesh()
        {
            var positions = _meshModel.Vertices.Select(it => (Point3D)it.Position).ToList();
            var normals = new Vector3D[positions.Count];
            foreach (var triangle in _meshModel.TriangleIndices)
            {
                var normal = Vector3D.CrossProduct(positions[triangle.Y] - positions[triangle.X], positions[triangle.Z] - positions[triangle.X]);
                normals[triangle.X] += normal;
                normals[triangle.Y] += normal;
                normals[triangle.Z] += normal;
            }

            var mesh = new TriangleMeshPosNormalFloatCli();
            for (var i = 0; i < positions.Count; i++)
            {
                if (normals[i].LengthSquared > 0)
                    normals[i].Normalize();
                mesh.AddVertex(positions[i], normals[i]);
            }
            foreach (var triangle in _meshModel.TriangleIndices)
                mesh.CreateFace(triangle.X, triangle.Y, triangle.Z);
            mesh.CreateVertexIndices();
            Model = new GeometricModel<ITriangleMeshCli> { Data = mesh };

            var texture = _textureSequence.Texture;
            if (texture?.Pixel != null)
            {
                var stride = (texture.Width * texture.BitsPerPixel + 7) / 8;
                Texture = BitmapSource.Create(texture.Width, texture.Height, 96, 96, texture.ColorFormat.ToPixelFormat(), null, texture.Pixel, stride);
            }
        }
    }
}
