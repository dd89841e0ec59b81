using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Provides a method to save binary media base model data
    /// in a given format (not the format of the exporter).
    /// </summary>
    public interface IMediaBaseModelSaver
    {
        /// <summary>
        /// Gets the identifier of the file type that is supported by this loader.
        /// </summary>
        /// <example>
        /// For a PNG loader: "*.png"
        /// </example>
        string SupportedFileType { get; }

        /// <summary>
        /// Stores the binary media data from the given model instance to the given <see cref="Stream" /> instance.
        /// </summary>
        /// <param name="model">The model instance which contains the binary media data to be stored to the media storage.</param>
        Stream Save(IMediaBaseModel model);
    }
}
