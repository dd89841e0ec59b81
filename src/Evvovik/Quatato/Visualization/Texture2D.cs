/*
 * Abstract 2D texture resource whose format is fixed at construction and whose Height and Width
 * are set by subclasses. Each SetData overload loads pixels from one kind of source. The sources
 * are a BitmapSource, an Image2DUShortCli mapped through a transfer-function lookup provider with
 * uint, byte or ushort entries, or a callback that fills a TextureHandle for a given raster
 * header.
 */
using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;
using System.Windows.Media.Imaging;

namespace Evvovik.Quatato.Visualization
{
    public abstract class Texture2D : RenderEngineResource
    {
        public int Height { get; protected set; }
        public int Width { get; protected set; }
        public TextureFormatType TextureFormat { get; private set; }

        protected Texture2D(TextureFormatType format)
        {
            TextureFormat = format;
        }

        public abstract void SetData(BitmapSource bitmapSource);
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<uint> lutProvider);
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<byte> lutProvider);
        public abstract void SetData(Image2DUShortCli image, ITransferFuncLutProvider<ushort> lutProvider);
        /// <summary>
        /// The raster header describes the image, and fillAction is handed the texture handle to
        /// write the pixels itself.
        /// </summary>
        public abstract void SetData(RasterImageHeader srcImageHeader, Action<TextureHandle> fillAction);
    }
}
