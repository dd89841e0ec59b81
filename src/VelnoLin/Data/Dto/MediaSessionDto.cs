using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
	/// <summary>
	/// A data transfer object for Mediaworks that represents a Media Session
	/// </summary>
	[DataContract]
	public class MediaSessionDto : DtoStandardBase
	{
		private Guid patientGuid;
		private string title;
		/// <summary>
		/// These DateTime values are not nullable and default to DateTime.MinValue when never set.
		/// </summary>
		private DateTime creationTimeStamp;
		private DateTime lastModified;
		private DateTime recentListDate;
		/// <summary>
		/// Only a path string; nothing here checks that the file exists.
		/// </summary>
		private string previewFile;
		/// <summary>
		/// Nothing here checks that this guid matches a workspace in MediaWorkspaceDtos.
		/// </summary>
		private Guid? currentMediaWorkspaceGuid;
		/// <summary>
		/// The constructor does not create this list, and the setter stores the given reference as
		/// is; consumers must expect null.
		/// </summary>
		private IList<MediaWorkspaceDto> mediaWorkspaceDtos;

		/// <summary>
		/// The Guid of the Patient owning the session
		/// </summary>
		[DataMember]
		public virtual Guid PatientGuid
		{
			get { return patientGuid; }
			set
			{
				patientGuid = value;
			}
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
		/// A timestamp of the creation time of this session
		/// </summary>
		[DataMember]
		public virtual DateTime CreationTimeStamp
		{
			get { return creationTimeStamp; }
			set
			{ 
				creationTimeStamp = value;
			}
		}

		/// <summary>
		/// Last Modified of the Session
		/// </summary>
		[DataMember]
		public virtual DateTime LastModified
		{
			get { return lastModified; }
			set 
			{
				lastModified = value;
			}
		}
		/// <summary>
		/// Date of the Session in the recent list
		/// </summary>
		[DataMember]
		public virtual DateTime RecentListDate
		{
			get { return recentListDate; }
			set
			{
				recentListDate = value;
			}
		}

		/// <summary>
		/// The local file path to the preview image of the selected Media
		/// </summary>
		[DataMember]
		public virtual string PreviewFile
		{
			get { return previewFile; }
			set
			{
				previewFile = value;
			}
		}

		/// <summary>
		/// The currently opened workspace.
		/// </summary>
		[DataMember]
		public virtual Guid? CurrentMediaWorkspaceGuid
		{
			get { return currentMediaWorkspaceGuid; }
			set { currentMediaWorkspaceGuid = value; }
		}

		/// <summary>
		/// Gets or sets the MediaWorkspaces
		/// </summary>
		[DataMember]
		public virtual IList<MediaWorkspaceDto> MediaWorkspaceDtos
		{
			get { return mediaWorkspaceDtos; }
			set
			{
				mediaWorkspaceDtos = value;
			}
		}
		/// <summary>
		/// Creates a new instance of MediaSessionDto
		/// </summary>
		public MediaSessionDto()
		{
		}
	}
}
