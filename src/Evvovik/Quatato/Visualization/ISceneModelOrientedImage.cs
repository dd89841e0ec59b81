using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Szenenobjekt-Modell für orientiertes Bild.
    /// </summary>
    public interface ISceneModelOrientedImage<out TImage> where TImage : class
    {
        /// <summary>
        /// Liefert das zugehörige Szenenobjekt.
        /// </summary>
        Scene SceneBase { get; }

        /// <summary>
        /// The TransferFunction. This function is used to render the image.
        /// </summary>
        ITransferFuncLutProvider<uint> TransferFunction { get; }

        /// <summary>
        /// Liefert das Rechteck, in dem das Bild dargestellt wird.
        /// </summary>
        OrientedRectangle RenderRectangle { get; }
    }

    /// <summary>
    /// Szenenobjekt-Modell für orientiertes Bild.
    /// </summary>
    public interface ISceneModelOrientedImageFromProjection : ISceneModelOrientedImage<Image2DUShortCli>
    {
        /// <summary>
        /// Liefert das Bild, das dieses Modell darstellt.
        /// Das Bild wird abhängig vom Inhalt/Implementierung einmal oder mehrfach erzeugt.
        /// </summary>
        Image2DUShortCli GetImage();
    }

    /// <summary>
    /// Image model whose content comes from a bitmap and is uploaded to the GPU as a texture.
    /// </summary>
    public interface ISceneModelOrientedImageFromBitmap : ISceneModelOrientedImage<BitmapSource>
    {
        /// <summary>
        /// Ein Texture-MagFilter-Wert. Kann <see cref="TextureRefreshNeeded"/> auslösen.
        /// </summary>
        TextureFilterType MagFilter { get; set; }

        /// <summary>
        /// Ein Texture-MinFilter-Wert. Kann <see cref="TextureRefreshNeeded"/> auslösen.
        /// </summary>
        TextureFilterType MinFilter { get; set; }

        /// <summary>
        /// Ein Texture-MipFilter-Wert. Kann <see cref="TextureRefreshNeeded"/> auslösen.
        /// </summary>
        TextureFilterType MipFilter { get; set; }
        /// <summary>
        /// Liefert Texture-Informationen (Metadaten) der Projektion.
        /// </summary>
        RasterImageHeader TextureInfo { get; }

        /// <summary>
        /// Liefert eine Aktion, die aufgerufen werden kann, um das GPU-Texture zu befüllen.
        /// </summary>
        Action<TextureHandle> TextureFillAction { get; }

        /// <summary>
        /// Brightness shift applied when the image is displayed.
        /// </summary>
        double BrightnessShift { get; set; }

        /// <summary>
        /// Contrast factor applied when the image is displayed.
        /// </summary>
        double ContrastFactor { get; set; }

        /// <summary>
        /// Gamma value applied when the image is displayed.
        /// </summary>
        double Gamma { get; set; }

        /// <summary>
        /// Lookup table of 16-bit values used when the image is displayed.
        /// </summary>
        ushort[] LUT { get; set; }

        /// <summary>
        /// Set once a filter change means the texture has to be filled again through
        /// TextureFillAction.
        /// </summary>
        bool TextureRefreshNeeded { get; }
    }
}
