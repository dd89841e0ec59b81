using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Provides a method to load binary media data within the storage domain and initialize
    /// an implementation of an <see cref="IMediaBaseModel"/> to enable persistency aware access to the media data.
    /// </summary>
    public interface IMediaBaseModelLoader
    {
        /// <summary>
        /// Gets the identifier of the file type that is supported by this loader.
        /// </summary>
        /// <example>
        /// For a PNG loader: "*.png"
        /// </example>
        string SupportedFileType { get; }

        /// <summary>
        /// Loads the binary media data and initializes it as part of the given output model instance.
        /// </summary>
        /// <remarks>
        /// The binary media data is read from the given input stream instance.
        /// If the output model instance is synchronous, the media loader is expected to finish its duty loading.
        /// Asynchronous media base models can be loaded eagerly or lazily via the given asynchronous input stream model.
        /// </remarks>
        /// <param name="inputStream">The input stream instance which provides the binary media data for initialization.</param>
        /// <param name="outputModel">The output model instance to be initialized with the binary media data.</param>
        /// <param name="preferRawForImports">Controls raster image media loaders to prefer raw images (if present) to load for imports of supported media types.</param>
        void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true);
    }
}
