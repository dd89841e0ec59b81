using System.IO;
using System.ServiceModel;

using VelnoLin.Tools.Communication;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Interface IMediaLoaderService.
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaLoaderService
    {
        /// <summary>
        /// Load volume at full resolution from the media or data folders
        /// </summary>
        /// <param name="path">Path to a volume.mhd file</param>
        /// <param name="compress">Indicates if the response should be compressed using GZip</param>
        /// <returns>Response stream</returns>
        [OperationContract]
        [Streamed]
        Stream LoadVolume(string path, bool compress);

        /// <summary>
        /// Load the volume from a path on a local drives not supported by the media manager yet
        /// </summary>
        /// <param name="volumePath">The full path ending with *.mhd for the central info</param>
        /// <param name="compress">Determines a compression on the stream</param>
        /// <returns>A stream for a transfer</returns>
        [OperationContract]
        [Streamed]
        Stream LoadXGVolume(string volumePath, bool compress);

        /// <summary>
        /// Try to find simplistic volume main path by specified patientVirtualPath and fileType pattern
        /// </summary>
        /// <param name="virtualPath">URL to a virtual path</param>
        /// <param name="fileType">Type of file, for example, *.MHD</param>
        /// <returns>The main path of the volume.</returns>
        [OperationContract]
        string TryGetVolumeMainPath(string virtualPath, string fileType);

        /// <summary>
        /// Get fbp images params as xml string
        /// </summary>
        /// <param name="volumePath">The full path ending with *.mhd for the central info</param>
        /// <returns>Fbp params xml string</returns>
        [OperationContract]
        string GetXGFbpParamsXml(string volumePath);
    }
}
