using System.ServiceModel;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Exceptions;
using Path = System.IO.Path;

namespace VelnoLin.Data.Services.Contracts.Base
{
    /// <summary>
    /// Point contract for chunk service.
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IChunkService
    {
        /// <summary>
        /// Loads a chunk of data
        /// </summary>
        /// <returns>A <see cref="System.IO.Stream"/> containing the loaded data</returns>
        [OperationContract]
        [Streamed]
        System.IO.Stream LoadChunk(string virtualPath);

        /// <summary>
        /// Loads a chunk of data
        /// </summary>
        /// <returns>A <see cref="byte"/> array containing the loaded data</returns>
        [OperationContract]
        byte[] TryLoad(string virtualPath);

        /// <summary>
        /// Saves a chunk of data to disk,
        /// encapsulating a stream and the virtual path
        /// in one single parameter-class.
        /// </summary>
        /// <param name="storageInfo">The <see cref="StorageInfo"/> for this data chunk</param>
        [OperationContract]
        [Streamed]
        void SaveChunk(StorageInfo storageInfo);

        /// <summary>
        /// Saves a pdfDocument to disk
        /// </summary>
        /// <param name="virtualPath">The path of which to store the data</param>
        /// <param name="data">The pdfDocument to be sent</param>
        /// <exception cref="System.Net.WebException">If cloud service does not answer</exception>
        [OperationContract]
        bool Save(string virtualPath, byte[] data);

        /// <summary>
        /// Saves a pdfDocument to disk
        /// </summary>
        /// <param name="virtualPath">The path of which to store the data</param>
        /// <param name="data">The pdfDocument to be sent</param>
        /// <exception cref="System.Net.WebException">If cloud service does not answer</exception>
        [OperationContract]
        Task Save_Async(string virtualPath, byte[] data);

        /// <summary>
        /// Deletes a chunk on the data storage
        /// </summary>
        /// <param name="virtualPath">The virtual path to the data to be deleted</param>
        [OperationContract]
        void DeleteChunk(string virtualPath);

        /// <summary>
        /// Checks if the particular virtual path is using space on disk.
        /// </summary>
        /// <param name="virtualPath">The virtual path to the chunk in question.</param>
        [OperationContract]
        bool Exists(string virtualPath);

        /// <summary>
        /// Gets the length of a chunk of data in bytes
        /// </summary>
        /// <param name="virtualPath">The file's virtual path</param>
        [OperationContract]
        long GetChunkSizeInBytes(string virtualPath);

        /// <summary>
        /// Gets the availiable space in the underlying PData redesign file storage.
        /// </summary>
        [OperationContract]
        ulong GetAvailiableSpaceInPDataRedesign();

        /// <summary>
        /// Gets the virtual path for a DTO.
        /// </summary>
        /// <param name="dto">The DTO to get the path for.</param>
        [OperationContract]
        string GetVirtualPath(DtoBase dto);
    }
}
