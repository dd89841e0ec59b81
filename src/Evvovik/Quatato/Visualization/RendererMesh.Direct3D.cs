using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    // The Direct3D half of RendererMesh. Direct3D is not part of this build (see Evvovik.Quatato.Visualization.DX's D3DConfig.Direct3D.cs): the
    // x-ray hole is a parameter set of the effect's technique; here the renderer keeps where and how large the
    // hole is, and nothing is drawn.

    public partial class RendererMesh
    {
        /// <summary>The canvas point of the x-ray hole.</summary>
        public Point XRayPoint { get; private set; }

        /// <summary>The radius of the x-ray hole.</summary>
        public float XRayRadius { get; private set; }

        /// <summary>Places the x-ray hole of the mesh at the canvas point, with the radius.</summary>
        public void DoXRay(Point point, float radius)
        {
            XRayPoint = point;
            XRayRadius = radius;
        }
    }
}
