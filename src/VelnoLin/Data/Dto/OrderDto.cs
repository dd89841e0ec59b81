/*
 * Carries an order across a serialization boundary: its requester and indicating doctor, media
 * type and scan mode, state and external identifiers, and a flat copy of the patient's identity
 * and pregnancy details.
 */
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Order;
using VelnoLin.Tools;
using System;
namespace VelnoLin.Data.Dto
{
		/// <summary>
		/// Unlike MediaBaseDescriptorDto, this type has no [Serializable], so only members marked
		/// [DataMember] are written, through the data-contract path.
		/// </summary>
		[DataContract]
	/// <summary>
	/// Data Transfer Object for Orders.
	/// Inherits from DtoStandardBase.
	/// </summary>
	public class OrderDto : DtoStandardBase
	{
		[DataMember]
				public virtual string RequestingStation { get; set; }
		[DataMember]
				public virtual DateTime CreationTimeStamp { get; set; }
		/// <summary>
		/// Embeds the whole descriptor rather than an id, so its localizations travel with each
		/// order.
		/// </summary>
		[DataMember]
				public virtual MediaBaseDescriptorDto OrderMediaType { get; set; }
		[DataMember]
				public virtual ScanMode ScanMode { get; set; }
		[DataMember]
				public virtual string AnatomicRegions { get; set; }
		[DataMember]
				public virtual string Reason { get; set; }
		[DataMember]
				public virtual UserDto IndicatingDoctor { get; set; }
		[DataMember]
				public virtual long ExternalOrderId { get; set; }
		[DataMember]
				public virtual string ExternalAccessionNumber { get; set; }
		[DataMember]
				public virtual Guid? Parent { get; set; }
		[DataMember]
				public virtual OrderState State { get; set; }
		[DataMember]
				public virtual UserDto RadiologyTech { get; set; }
		[DataMember]
				public virtual int PatientId { get; set; }
		[DataMember]
				public virtual Guid PatientGuid { get; set; }
		[DataMember]
				public virtual string PatientFirstName { get; set; }
		[DataMember]
				public virtual string PatientLastName { get; set; }
		[DataMember]
				public virtual Sex PatientSex { get; set; }
		[DataMember]
				public virtual DateTime? PatientBirthDate { get; set; }
		[DataMember]
				public virtual bool IsPatientPregnant { get; set; }
		[DataMember]
				public virtual int WeekOfPregnancy { get; set; }
		[DataMember]
				public virtual OrderExecutionMode? ExecutionMode { get; set; }

		/// <summary>
		/// Sets nothing, so OrderMediaType, IndicatingDoctor and RadiologyTech start null, and
		/// value fields start at their defaults.
		/// </summary>
		public OrderDto()
		{
		}
	}
}
