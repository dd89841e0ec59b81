using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Data.FindingManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A model for texture sequence media.
    /// Simply wraps a single texture.
    /// </summary>
    public class TextureSequenceModel : MediaBaseModel, ITextureSequenceModel
    {
        #region private members

        /// <summary>
        /// Holds the one texture this sequence wraps; it stays null until Import is called, and
        /// until then every texture-derived property throws on access.
        /// </summary>
        private Texture _texture;

        #endregion

        #region constructors

        /// <inheritdoc />
        public TextureSequenceModel(
            IFenterixContainer container,
            ILocker locker,
            IOrderManager orderManagementFacade,
            IFindingDataService findingDataService,
            IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
            INamespaceRepository namespaceRepository,
            ILoaderSaverLocator loaderSaverLocator,
            ILoggerService loggerService, 
            IRenderService renderService) : base(container, locker, loggerService, loaderSaverLocator, 
                                                 orderManagementFacade, 
                                                 mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
            // Texture sequence data is written with a .jpg extension, which is separate from
            // DefaultFileType.
            DataFileExtension = ".jpg";
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns the width of the internal wrapped texture
        /// </summary>
        public int Width => Texture.Width;

        /// <summary>
        /// Returns the height of the internal wrapped texture
        /// </summary>
        public int Height => Texture.Height;

        /// <summary>
        /// Returns the bits per pixel of the internal wrapped texture
        /// </summary>
        public int BitsPerPixel => Texture.BitsPerPixel;

        /// <summary>
        /// Returns the color format of the internal wrapped texture
        /// </summary>
        public PixelColorFormat ColorFormat => Texture.ColorFormat;

        /// <summary>
        /// Returns the orientation of the internal wrapped texture
        /// </summary>
        public TextureOrientation Orientation => Texture.Orientation;

        /// <summary>
        /// Return the internal wrapped texture instance
        /// </summary>
        public Texture Texture
        {
            get => _texture;
            private set => _texture = value;
        }

        /// <summary>
        /// Gets the TextureSequence specific file name extension.
        /// </summary>
        public override string DefaultFileType => "XG.Texture";

        #endregion

        #region public methods

        /// <summary>
        /// Imports a new texture instance into the texture sequence.
        /// </summary>
        public void Import(Texture texture)
        {
            // Replaces any texture imported earlier; the previous instance is not kept.
            Texture = texture;

            // No import hash exists for textures, so any hash left from earlier content is cleared
            // rather than kept.
            ImportHash = null; // Not supported for texture format

            // Size of texture sequence / texture
            CalculatedMemorySize = (ulong)sizeof(int) * 5 + (ulong)texture.Pixel.Length;
        }

        #endregion
    }
}
