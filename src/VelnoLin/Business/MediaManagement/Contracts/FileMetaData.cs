using System.Runtime.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	/// <summary>
	/// Metadata for the uploading and downloading of a file content.
	/// </summary>
	[DataContract]
	public class FileMetaData
	{
		/// <summary>
		/// The virtual absolute target path including file name and extension.
		/// </summary>
		[DataMember(Name = "virtualPath", Order = 0, IsRequired = true)]
		public string virtualPath;

		/// <summary>
		/// A unique key for merging and associating the communicated content with other runtime structured information.
		/// </summary>
		[DataMember(Name = "key", Order = 1, IsRequired = true)]
		public int key;
	}
}
