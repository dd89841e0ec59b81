using System;
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
	/// <summary>
	/// A data transfer object for Mediaworks that represents a MediaBaseDescriptorLocalization object
	/// </summary>
	[Serializable]
	[DataContract]
	public class MediaBaseDescriptorLocalizationDto : DtoBase
	{
		/// <summary>
		/// Holds the parent object itself rather than its key, so the descriptor is serialized with
		/// each localization. Besides the data contract, [Serializable] lets field-based formatters
		/// handle this type.
		/// </summary>
		private MediaBaseDescriptorDto mediaDescriptor;
		private string cultureCode;
		private string shortName;
		private string verboseName;
		private bool isDeleted;
		/// <summary>
		/// The setters keep no link between IsDeleted and DeletionDate; callers must set both
		/// together.
		/// </summary>
		private DateTime? deletionDate;

		/// <summary>
		/// The descriptor which is being localized. This is the parent of MediaBaseDescriptorLocalization
		/// </summary>
		[DataMember]
		public virtual MediaBaseDescriptorDto MediaDescriptor
		{
			get { return mediaDescriptor; }
			set
			{
				mediaDescriptor = value;
			}
		}

		/// <summary>
		/// Gets or sets the CultureCode
		/// </summary>
		[DataMember]
		public virtual string CultureCode
		{
			get { return cultureCode; }
			set
			{
				cultureCode = value;
			}
		}

		/// <summary>
		/// Gets or sets the ShortName
		/// </summary>
		[DataMember]
		public virtual string ShortName
		{
			get { return shortName; }
			set
			{
				shortName = value;
			}
		}

		/// <summary>
		/// Gets or sets the VerboseName
		/// </summary>
		[DataMember]
		public virtual string VerboseName
		{
			get { return verboseName; }
			set
			{
				verboseName = value;
			}
		}

		/// <summary>
		/// Gets or sets the IsDeleted
		/// </summary>
		[DataMember]
		public virtual bool IsDeleted
		{
			get { return isDeleted; }
			set
			{
				isDeleted = value;
			}
		}

		/// <summary>
		/// Gets or sets the DeletionDate
		/// </summary>
		[DataMember]
		public virtual DateTime? DeletionDate
		{
			get { return deletionDate; }
			set { deletionDate = value; }
		}

		/// <summary>
		/// Creates a new instance of MediaBaseDescriptorLocalizationDto
		/// </summary>
		public MediaBaseDescriptorLocalizationDto()
		{
		}
	}
}
