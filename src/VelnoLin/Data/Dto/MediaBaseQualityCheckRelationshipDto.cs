using System;
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
	/// <summary>
	/// A data transfer object for Mediaworks that represents a MediaBaseQualityCheckRelationship object
	/// </summary>
	[DataContract]
	public class MediaBaseQualityCheckRelationshipDto : DtoBase
	{
		/// <summary>
		/// Both keys are mutable; changing them while the object sits in a hashed collection makes
		/// it unfindable there.
		/// </summary>
		private int qualityCheckId;
		private int mediaBaseId;

		/// <summary>
		/// The primary key of the parent QualityCheck
		/// </summary>
		[DataMember]
		public virtual int QualityCheckId
		{
			get { return qualityCheckId; }
			set
			{
				qualityCheckId = value;
			}
		}

		/// <summary>
		/// The primary key of the parent MediaBase
		/// </summary>
		[DataMember]
		public virtual int MediaBaseId
		{
			get { return mediaBaseId; }
			set
			{
				mediaBaseId = value;
			}
		}

		/// <summary>
		/// Determines whether the given object is a relationship with the same quality check and media base.
		/// </summary>
		/// <returns>True if both keys match.</returns>
		/// <param name='obj'>
		/// Object.
		/// </param>
		public override bool Equals(object obj)
		{
			// A subclass instance with the same keys also compares equal; null or another type
			// gives false.
			var dto = obj as MediaBaseQualityCheckRelationshipDto;
			if (dto == null)
			{
				return false;

			}
			if (QualityCheckId != dto.QualityCheckId)
			{
				return false;
			}
			if (MediaBaseId != dto.MediaBaseId)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>
		/// The hash code.
		/// </returns>
		public override int GetHashCode()
		{
			// Hashes only the two keys, matching Equals; the separator keeps pairs such as 1 and
			// 23 apart from 12 and 3.
			return (QualityCheckId.ToString() + "|" + MediaBaseId.ToString()).GetHashCode();
		}


		/// <summary>
		/// Creates a new instance of MediaBaseQualityCheckRelationshipDto
		/// </summary>
		public MediaBaseQualityCheckRelationshipDto()
		{
		}
	}
}
