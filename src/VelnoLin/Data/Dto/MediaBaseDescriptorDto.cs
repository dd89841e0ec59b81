/*
 * Carries a media descriptor's category, classification, display and X-ray flags, deletion state
 * and localized texts across a serialization boundary as a data contract.
 */
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Media;
using System.Collections.Generic;
using System;
namespace VelnoLin.Data.Dto
{
		/// <summary>
		/// Both attributes are present, so classic [Serializable] serializers and
		/// DataContractSerializer can handle the type; under [DataContract], only members tagged
		/// [DataMember] are written.
		/// </summary>
		[Serializable]
		[DataContract]
	/// <summary>
	/// Data Transfer Object for MediaBaseDescriptors.
	/// Inherits from DtoBase.
	/// </summary>
	public class MediaBaseDescriptorDto : DtoBase
	{
		[DataMember]
				public virtual MediaCategory Category { get; set; }
		[DataMember]
				public virtual string ClassicTakeType { get; set; }
		[DataMember]
				public virtual MediaClassification Classification { get; set; }
		[DataMember]
				public virtual string IconPath { get; set; }
		[DataMember]
				public virtual bool IsDisplayable { get; set; }
		[DataMember]
				public virtual bool IsXRay { get; set; }
		[DataMember]
				public virtual string LogicalName { get; set; }
		[DataMember]
				public virtual string DefaultAnatomicRegions { get; set; }
		[DataMember]
				public virtual bool IsDeleted { get; set; }
		[DataMember]
				public virtual DateTime? DeletionDate { get; set; }
		[DataMember]
				public IList<MediaBaseDescriptorLocalizationDto> Localizations { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="MediaBaseDescriptorDto"/> class.
		/// </summary>
		public MediaBaseDescriptorDto()
		{
			// Starts the list empty so new instances can add localizations at once;
			// DataContractSerializer does not run constructors, so a deserialized object holds
			// whatever the payload supplies.
			Localizations = new List<MediaBaseDescriptorLocalizationDto>();
		}
	}
}
