/*
 * Light types described by a RenderMaterial rather than WPF light objects. The color constructor
 * copies one color into ambient, diffuse and specular, and the directional subtype adds a
 * direction vector.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// base class for RenderLights to decouple rendering of scenes from WPF
    /// </summary>
    public class RenderLight
    {
        public RenderMaterial Material { get; private set; }

        protected RenderLight()
        {
            // The parameterless form keeps the RenderMaterial defaults, where SpecularPower is 1.
            Material = new RenderMaterial();
        }

        protected RenderLight(Color color)
        {
            // Emissive is not set and keeps its default.
            Material = new RenderMaterial
                            {
                                Ambient = color,
                                Diffuse = color,
                                Specular = color
                            };
        }
    }

    public class RenderLightDirectional : RenderLight
    {
        public Vector3D Direction { get; set; }

        public RenderLightDirectional()
        {
        }

        public RenderLightDirectional(Color color)
            : base(color)
        {
        }
    }
}
