using System.IO;
using System.ServiceModel;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	/// <summary>
	/// Service message for uploading a wire stream.
	/// </summary>
	[MessageContract]
	public class VolumeUploadMessage
	{
		/// <summary>
		/// Metadata for the uploading of a file content.
		/// </summary>
		[MessageHeader]
		public FileMetaData Metadata { get; set; }

		/// <summary>
		/// The file content.
		/// </summary>
		[MessageBodyMember]
		public Stream VoxelData { get; set; }
	}
}
