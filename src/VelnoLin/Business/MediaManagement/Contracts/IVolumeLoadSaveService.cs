using System.IO;
using System.ServiceModel;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Contract namespace must match on client and server, or calls will not bind.
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IVolumeLoadSaveService
    {
        /// <summary>
        /// Marked streamed so the volume data travels as a stream and is not buffered whole.
        /// </summary>
        [OperationContract]
        [StreamedAttribute]
        void SaveVolume(VolumeUploadMessage volumeUploadMessage);


        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        [OperationContract]
        [StreamedAttribute]
        Stream LoadVolume(string path, bool compress);

        /// <param name="volumePath">
        ///     In case of .xds, .mhd and .jdm directory may specified if it contains single file only,
        ///     otherwise concrete file name must be specified.
        /// </param>
        [OperationContract]
        [StreamedAttribute]
        Stream LoadXGVolume(string volumePath, bool compress);

        /// <summary>
        /// Not streamed; returns only a path string.
        /// </summary>
        [OperationContract]
        string TryGetVolumeMainPath(string virtualPath, string fileType);

        /// <summary>
        /// Method interprets PBdetails.txt file to return FBP parameters
        /// </summary>
        /// <param name="volumePath">Physical path to any file in the mve folder</param>
        /// <returns>FBP parameters as XML, null in case no PBdetails.txt found</returns>
        [OperationContract]
        string GetXGFbpParamsXml(string volumePath);
    }
}
