using System;
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
	/// <summary>
	/// A data transfer object for Mediaworks that represents a Media Frame
	/// </summary>
	[DataContract]
	public class MediaFrameDto : DtoStandardBase
	{
		/// <summary>
		/// Nullable, so a frame can exist without a parent MediaBase guid.
		/// </summary>
		private Guid? mediaBaseGuid;
		private string title;
		/// <summary>
		/// Kept as a plain string; nothing here resolves or checks the type name.
		/// </summary>
		private string frameTypeQualifiedName;

		/// <summary>
		/// Guid of the parent MediaBase
		/// </summary>
		[DataMember]
		public virtual Guid? MediaBaseGuid
		{
			get { return mediaBaseGuid; }
			set { mediaBaseGuid = value; }
		}

		/// <summary>
		/// Gets or sets the Title
		/// </summary>
		[DataMember]
		public virtual string Title
		{
			get { return title; }
			set
			{
				title = value;
			}
		}

		/// <summary>
		/// The fully qualified type name of the frame
		/// </summary>
		[DataMember]
		public virtual string FrameTypeQualifiedName
		{
			get { return frameTypeQualifiedName; }
			set
			{
				frameTypeQualifiedName = value; 
			}
		}

		/// <summary>
		/// Key of the workspace that holds the frame; the workspace's frame list writes this column.
		/// </summary>
		[DataMember]
		public virtual int? MediaWorkspaceId { get; set; }

		/// <summary>
		/// Creates a new instance of MediaFrameDto
		/// </summary>
		public MediaFrameDto()
		{
		}
	}
}
