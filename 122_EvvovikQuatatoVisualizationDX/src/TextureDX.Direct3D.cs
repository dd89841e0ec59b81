using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.CppLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of the 2D textures. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no
    // Direct3D texture is created or filled, so a Texture2DDX has no tiles and nothing is drawn from it.

    public partial class TextureTile2DDX
    {
        internal unsafe void Release()
        {
            m_pTexture = null;
        }
    }

    public partial class Texture2DDX
    {
        public override void SetData(BitmapSource bitmapSource)
        {
        }

        public override void SetData(RasterImageHeader srcImageHeader, Action<TextureHandle> fillAction)
        {
        }

        private unsafe void SetData(Image2DUInt* nativeImage)
        {
        }

        private void SetDataUIntTransform(Image2DUShortCli image, ITransferFuncLutProvider<ushort> lutProvider)
        {
        }

        private void SetDataGeneric_UShort(Image2DUShortCli image, ITransferFuncLutProvider<byte> lutProvider)
        {
        }

        private void SetDataRgba32(Image2DUShortCli image, ITransferFuncLutProvider<uint> lutProvider)
        {
        }
    }
}
