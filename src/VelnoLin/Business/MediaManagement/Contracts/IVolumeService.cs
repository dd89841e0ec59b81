/*
 * WCF service contract for volume data. It loads a volume or an XG volume as a stream with a
 * chosen CompressionMode, uploads through a VolumeUploadMessage, resolves a main path from a
 * virtual path and a file type, and returns GetXGFbpParamsXml content as a string. Only the three
 * transfer operations carry the Streamed attribute; the path and XML queries return plain strings.
 */
using System.IO.Compression;
using VelnoLin.Tools.Communication;
using System.IO;
using System.ServiceModel;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IVolumeService
    {
        [OperationContract][Streamed]
        Stream LoadVolume(string path, int volumeID, CompressionMode compressionMode);

        [OperationContract][Streamed]
        void SaveVolume(VolumeUploadMessage volumeUploadMessage);

        [OperationContract][Streamed]
        Stream LoadXGVolume(string volumePath, int volumeID, CompressionMode compressionMode);

        [OperationContract]
        string TryGetVolumeMainPath(string virtualPath, string fileType);

        [OperationContract]
        string GetXGFbpParamsXml(string volumePath);
    }
}
