using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
	/// <summary>
	/// A data transfer object for Mediaworks that represents quality checks without referential tables.
	/// </summary>
	[DataContract]
	public class QualityCheckSlimDto : ActiveDtoStandardBase
	{
		/// <summary>
		/// Not nullable: when never set it stays DateTime.MinValue and is sent as such.
		/// </summary>
		private DateTime creationDate;
		private string description;
		/// <summary>
		/// Null means the check has no repeat interval.
		/// </summary>
		private int? interval;
		private string comment;
		/// <summary>
		/// These fields hold bare ids instead of referenced objects, which keeps this contract
		/// slim.
		/// </summary>
		private int? hardwareSetId;
		private int? acceptanceQualityCheckId;
		private int? standardId;

		/// <summary>
		/// Creates a new instance of QualityCheckSlimDto
		/// </summary>
		public QualityCheckSlimDto()
		{
		}

		/// <summary>
		/// Creation date of the quality check.
		/// </summary>
		[DataMember]
		public virtual DateTime CreationDate
		{
			get { return creationDate; }
			set
			{ 
				creationDate = value;
			}
		}

		/// <summary>
		/// The description of the measured quality check.
		/// </summary>
		[DataMember]
		public virtual string Description
		{
			get { return description; }
			set 
			{
				description = value;
			}
		}
		
		/// <summary>
		/// An optional interval this quality check has to be repeated.
		/// </summary>
		[DataMember]
		public virtual int? Interval
		{
			get { return interval; }
			set { interval = value; }
		}

		/// <summary>
		/// A comment which is more verbose than the description.
		/// </summary>
		[DataMember]
		public virtual string Comment
		{
			get { return comment; }
			set
			{	comment = value;
			}
		}

		/// <summary>
		/// The id of a hardware set which this quality check belongs to.
		/// </summary>
		[DataMember]
		public virtual int? HardwareSetId
		{
			get { return hardwareSetId; }
			set { hardwareSetId = value; }
		}

		/// <summary>
		/// The id of an acceptance quality check. Effectively an optional second component of a multi-faceted quality check.
		/// </summary>
		[DataMember]
		public virtual int? AcceptanceQualityCheckId
		{
			get { return acceptanceQualityCheckId; }
			set { acceptanceQualityCheckId = value; }
		}

		/// <summary>
		/// A reference to the standarised definition of the quality check
		/// </summary>
		[DataMember]
		public virtual int? StandardId
		{
			get { return standardId; }
			set { standardId = value; }
		}

		/// <summary>
		/// True if this is an acceptance check
		/// </summary>
		/// <returns>bool</returns>
		public bool IsAcceptance()
		{
			// Returns true exactly when HardwareSetId is set, whether or not the check refers
			// to another acceptance check. As a method, it is not part of the
			// data contract.
			return HardwareSetId != null;
		}
	}
}
