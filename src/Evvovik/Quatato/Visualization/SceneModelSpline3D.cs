/*
 * Builds a tube-shaped triangle mesh around the sampled points of a Catmull-Rom spline and
 * provides it to a RendererSpline3D that is added on activation. Both the constructor and
 * UpdateSpline rebuild the mesh from the spline, the slice count and the thickness. UpdateSpline
 * then tells the first renderer to invalidate its mesh.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelSpline3D : SceneModel<Scene>
    {
        public SceneModelSpline3D(SceneModelConfig<Scene> config, CatmullRomSpline spline, uint slices, float thickness)
            : base(config)
        {
            // If building the mesh throws, finalize stays false and the finally block disposes the
            // base part before the exception propagates.
            var finalize = false;
            try
            {
                m_splineMesh = CreateSplineMesh(spline, slices, thickness);
                finalize = true;
            }
            finally
            {
                if (!finalize)
                {
                    base.Dispose(true);
                }
            }
        }

        public void UpdateSpline(CatmullRomSpline spline, uint slices, float thickness)
        {
            m_splineMesh = CreateSplineMesh(spline, slices, thickness);

            // Only the first renderer is notified, and only when it is a RendererSpline3D.
            var renderer = m_Renderers[0] as RendererSpline3D;

            if (renderer != null)
                renderer.InvalidateSplineMesh();
        }

        #region Accessors

        public TriangleMeshPosNormalFloatCli SplineMesh => m_splineMesh;

        #endregion

        protected override void OnActivate()
        {
            AddRenderer(new RendererSpline3D(RendererPriority, Scene, this));
        }

        /// <summary>
        /// Each sampled point gets a ring of slices vertices. The point's normal is rotated about
        /// its cross product with the Z axis in steps of 360/slices degrees, and each vertex lies
        /// thickness along the rotated normal and keeps that normal. With slices = 4, the angles
        /// are 0, 90, 180 and 270.
        /// </summary>
        private TriangleMeshPosNormalFloatCli CreateSplineMesh(CatmullRomSpline spline, uint slices, float thickness)
        {
            var result = new TriangleMeshPosNormalFloatCli();
            // Rings are built for every sample, but faces are only built between ring i and ring
            // i+1. For example, 5 samples give pointCount 4, which means 5 rings and 4 bands of
            // faces.
            var pointCount = (uint)spline.SampledPoints.Count - 1; // Skip last one
            var angleStep = 360.0 / slices;

            for (uint segmentIndex = 0; segmentIndex < (pointCount + 1); ++segmentIndex)
            {
                // Create circular edge vertices
                var point = spline.SampledPoints[(int)segmentIndex];
                var vectorAlongSpline = spline.SampledNormals[(int)segmentIndex];
                var circleAxis = new Vector3D(0, 0, 1);
                var crossVector =
                    Vector3D.CrossProduct(vectorAlongSpline, circleAxis);

                for (uint sliceIndex = 0; sliceIndex < slices; ++sliceIndex)
                {
                    var currentAngle = sliceIndex * angleStep;
                    var rotation = new RotateTransform3D(new AxisAngleRotation3D(crossVector, currentAngle));
                    var newNormal = rotation.Transform(vectorAlongSpline);
                    var shift = newNormal * thickness;
                    var newPosition = point + shift;
                    result.AddVertex(newPosition, newNormal);
                }
            }

            // Create faces
            for (uint ringIdx = 0; ringIdx < pointCount; ++ringIdx)
            {
                // Index of the first vertex of this ring; with slices = 8 and ringIdx = 2, start
                // is 16.
                var start = ringIdx * slices;

                for (var sliceIndex = 0; sliceIndex < slices; ++sliceIndex)
                {
                    // The modulo wraps the last slice back to the first one. With slices = 8 and
                    // start = 0, sliceIndex 7 gives 0.
                    var nextSliceIndex = (int)((sliceIndex + 1) % slices + start);

                    // Two triangles close the quad between this ring and the next, whose matching
                    // vertex is slices positions later. With slices = 8, start = 0 and sliceIndex
                    // = 7, the triangles are (7, 0, 8) and (15, 7, 8).
                    result.CreateFace((int)(sliceIndex % slices + start), nextSliceIndex, nextSliceIndex + (int)slices);
                    result.CreateFace((int)start + sliceIndex + (int)slices, (int)start + sliceIndex, nextSliceIndex + (int)slices);
                }
            }
            result.CreateVertexIndices();

            return result;
        }

        private TriangleMeshPosNormalFloatCli m_splineMesh;
    }
}
