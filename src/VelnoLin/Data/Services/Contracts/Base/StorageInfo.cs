using System.IO;
using System.ServiceModel;
using Path = System.IO.Path;

namespace VelnoLin.Data.Services.Contracts.Base
{
    /// <summary>
    /// A storage unit consisting of a data stream and a virtual path
    /// to which that stream is to be saved.
    /// </summary>
    [MessageContract]
    public class StorageInfo
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="StorageInfo"/> class
        /// </summary>
        /// <param name="virtualPath">The virtual path to save the stream to on disk</param>
        /// <param name="data">The stream of data to be saved</param>
        public StorageInfo(string virtualPath, Stream data)
        {
            // With a MessageContract, the path travels as a message header because a streamed body
            // may hold only the stream.
            VirtualPath = virtualPath;
            // The stream is not copied or disposed here, so whoever sends this message owns its
            // lifetime.
            Data = data;
        }

        /// <summary>
        /// Parameterless constructor for serialization
        /// </summary>
        public StorageInfo()
        {
        }

        /// <summary>
        /// The virtual <see cref="Path"/> of the data in question
        /// </summary>
        [MessageHeader]
        public string VirtualPath;

        /// <summary>
        /// The data to be saved
        /// </summary>
        [MessageBodyMember]
        public Stream Data;

        /// <summary>
        /// String representation
        /// </summary>
        /// <returns>The virtual path</returns>
        public override string ToString()
        {
            // Returns null when built through the parameterless constructor and no path was set.
            return VirtualPath;
        }
    }
}
