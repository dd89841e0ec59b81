using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.CppLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of the 2D textures. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no
    // Direct3D texture is created, so a Texture2DDX has no tiles and nothing is drawn from it; a fill action is
    // called into a buffer of its header's size.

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

        /// <summary>Calls the fill into a buffer of the header's size, as the device would; nothing draws it.</summary>
        public override void SetData(RasterImageHeader srcImageHeader, Action<TextureHandle> fillAction)
        {
            IntPtr buffer = Marshal.AllocHGlobal(srcImageHeader.Stride * srcImageHeader.PixelHeight);
            try
            {
                fillAction(new TextureHandle(new Int32Rect(0, 0, srcImageHeader.PixelWidth, srcImageHeader.PixelHeight), buffer, srcImageHeader.Stride));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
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
