using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of RenderFontDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no
    // ID3DXFont or sprite is created and no text is drawn; there is nothing to release.

    internal partial class RenderFontDX
    {
        public RenderFontDX(Typeface typeface, int size)
            : base(typeface, size)
        {
        }

        public override void RenderText(string text, Point pos, ArgbColor color, Matrix3D transformation)
        {
        }

        private void DisposeInstance()
        {
        }

        private void Finalize0Instance()
        {
        }
    }
}
