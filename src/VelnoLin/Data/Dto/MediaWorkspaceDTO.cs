/*
 * Carries a media workspace's title, timestamps, preview location and file, type, category and
 * media frames as a data contract for DataContractSerializer. Unlike DeviceDto, it derives from
 * DtoStandardBase. Its constructor only runs the PostConstructor hook and creates no list, so
 * MediaFrameDtos stays null until something assigns it.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{	
	///<summary>
	/// Object of type 'MediaWorkspace'.
	///</summary>
	[DataContractAttribute]
	public partial class MediaWorkspaceDto : DtoStandardBase
	{
		#region Public Properties
	
		string _Title;
		[DataMemberAttribute()]
		public virtual string Title
		{
			get
			{
				return this._Title;
			}
			set
			{
				if(_Title != value)
				{
					_Title = value;
				}
			}
		}
		
		/// <summary>
		/// Holds DateTime.MinValue until it is set or deserialized.
		/// </summary>
		DateTime _CreationTimeStamp;
		[DataMemberAttribute()]
		public virtual DateTime CreationTimeStamp
		{
			get
			{
				return this._CreationTimeStamp;
			}
			set
			{
				// DateTime equality compares ticks only, not Kind. If the field holds a Local
				// 10:00 and a Utc value with the same ticks is assigned, the assignment is skipped
				// and the field stays Local.
				if(_CreationTimeStamp != value)
				{
					_CreationTimeStamp = value;
				}
			}
		}
		
		DateTime _LastModified;
		[DataMemberAttribute()]
		public virtual DateTime LastModified
		{
			get
			{
				return this._LastModified;
			}
			set
			{
				if(_LastModified != value)
				{
					_LastModified = value;
				}
			}
		}
		
		string _PreviewLocation;
		[DataMemberAttribute()]
		public virtual string PreviewLocation
		{
			get
			{
				return this._PreviewLocation;
			}
			set
			{
				if(_PreviewLocation != value)
				{
					_PreviewLocation = value;
				}
			}
		}
		
		string _PreviewFile;
		[DataMemberAttribute()]
		public virtual string PreviewFile
		{
			get
			{
				return this._PreviewFile;
			}
			set
			{
				if(_PreviewFile != value)
				{
					_PreviewFile = value;
				}
			}
		}
		
		
		private IList<MediaFrameDto> _MediaFrameDtos;
		[DataMemberAttribute()]
		public virtual IList<MediaFrameDto> MediaFrameDtos
		{
			get
			{
				return this._MediaFrameDtos;
			}
			set
			{
				// Stores the given reference, including null, with no equality check, so the
				// caller's list and this property become the same object.
				this._MediaFrameDtos = value;
			}
		}		
	
		string _WorkspaceType;
		[DataMemberAttribute()]
		public virtual string WorkspaceType
		{
			get
			{
				return this._WorkspaceType;
			}
			set
			{
				if(_WorkspaceType != value)
				{
					_WorkspaceType = value;
				}
			}
		}
		
		string _WorkspaceCategory;
		[DataMemberAttribute()]
		public virtual string WorkspaceCategory
		{
			get
			{
				return this._WorkspaceCategory;
			}
			set
			{
				if(_WorkspaceCategory != value)
				{
					_WorkspaceCategory = value;
				}
			}
		}
		
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// A hook the constructor calls before it sets its own defaults; without an implementation
		/// the call is left out.
		/// </summary>
		partial void PostConstructor();
		
		public MediaWorkspaceDto() : base()
		{
			PostConstructor();
		}
		
		#endregion
	}
}
