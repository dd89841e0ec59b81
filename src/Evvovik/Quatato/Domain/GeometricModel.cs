using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A piece of geometry (a mesh, a polygon) with the material it is drawn with and its placement in the
    /// scene.
    /// </summary>
    /// <typeparam name="TData">The geometry type.</typeparam>
    public class GeometricModel<TData> : ITransformable
    {
        private readonly Transformation m_CurrentTransform = new Transformation();

        public TData Data { get; set; }

        public RenderMaterial Material { get; set; }

        /// <summary>Model to world; the identity until set.</summary>
        public Transformation CurrentTransform
        {
            get { return m_CurrentTransform; }
        }
    }
}
