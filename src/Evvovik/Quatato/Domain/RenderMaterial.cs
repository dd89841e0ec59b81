/*
 * Plain holder for the color terms of a material, with a converter that reads a WPF MaterialGroup
 * into one.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public class RenderMaterial
    {
        public Color Ambient { get; set; }

        public Color Diffuse { get; set; }

        public Color Emissive { get; set; }

        public Color Specular { get; set; }

        public float SpecularPower { get; set; }

        public RenderMaterial()
        {
            // Stays at 1 unless a SpecularMaterial supplies its own power.
            SpecularPower = 1;
        }

        public static RenderMaterial FromWpfMaterialGroup(MaterialGroup matGroup)
        {
            var rm = new RenderMaterial();
            // Children are read in order, so when the group holds two materials of the same kind,
            // the later one overwrites the earlier. A child that is itself a MaterialGroup matches
            // none of the casts and is skipped.
            foreach (var matItem in matGroup.Children)
            {
                var emmaterial = matItem as EmissiveMaterial;
                if (emmaterial != null)
                {
                    var brush = emmaterial.Brush as SolidColorBrush;
                    // Only solid brushes give a single color; other brush types leave the color at
                    // its default.
                    if (brush != null)
                    {
                        rm.Emissive = brush.Color;
                    }
                }

                var dif = matItem as DiffuseMaterial;
                if (dif != null)
                {
                    var brush = dif.Brush as SolidColorBrush;
                    if (brush != null)
                    {
                        rm.Diffuse = brush.Color;
                    }
                    // AmbientColor is taken even when the brush is not solid, so Ambient may be
                    // set while Diffuse is not.
                    rm.Ambient = dif.AmbientColor;
                }

                var spec = matItem as SpecularMaterial;
                if (spec != null)
                {
                    var brush = spec.Brush as SolidColorBrush;
                    if (brush != null)
                    {
                        rm.Specular = brush.Color;
                    }
                    rm.SpecularPower = (float) spec.SpecularPower;
                }
            }

            return rm;
        }
    }
}
