/*
 * Mesh media model with vertex and triangle index lists, a 3D bounding extent, an import step that
 * takes both lists, and a CAD/CAM descriptor for the mesh.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Types;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IMeshModel : IMediaBaseModel
    {
        IList<Vertex> Vertices { get; }
        IList<Triangle> TriangleIndices { get; }
        Rect3D Extent { get; }
        void Import(IList<Triangle> indexList, IList<Vertex> vertexList);
        CadCamMeshDescriptor MeshDescriptor { get; set; }
    }
}
