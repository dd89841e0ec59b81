/*
 * Represents a patient record for XML exchange: identity guid and numeric key, names, birth date
 * and place, entry date, external and internal ids, sex, an image stream and a metadata byte
 * array. A copy constructor duplicates a record property by property, and ToString renders a
 * labelled text dump of the identifying fields.
 */
using System;
using System.IO;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines
{
	[Serializable]
	public class Patient
	{
		#region Contructors

		public Patient()
		{
		}

		/// <summary>
		/// Every property is copied by assignment, so the new object shares the same MetaData array
		/// and PatientImage stream as the source; changing the array contents or reading the stream
		/// through one object affects the other. A null argument throws NullReferenceException.
		/// </summary>
		public Patient(Patient patient)
		{
			Guid = patient.Guid;
			BirthDate = patient.BirthDate;
			BirthPlace = patient.BirthPlace;
			EntryDate = patient.EntryDate;
			ExternalPatientId = patient.ExternalPatientId;
			FirstName = patient.FirstName;
			InternalCardId = patient.InternalCardId;
			Key = patient.Key;
			LastName = patient.LastName;
			MetaData = patient.MetaData;
			this.PatientImage = patient.PatientImage;
			Sex = patient.Sex;
		}

		#endregion

		#region Properties

		[XmlElement(ElementName = "GUID")]
		public Guid Guid { get; set; }

		[XmlElement(ElementName = "BirthDate")]
		public DateTime? BirthDate { get; set; }

		[XmlElement(ElementName = "BirthPlace")]
		public string BirthPlace { get; set; }

		[XmlElement(ElementName = "EntryDate")]
		public DateTime EntryDate { get; set; }

		[XmlElement(ElementName = "ExternalPatientId")]
		public string ExternalPatientId { get; set; }

		[XmlElement(ElementName = "FirstName")]
		public string FirstName { get; set; }

		[XmlElement(ElementName = "InternalCardId")]
		public string InternalCardId { get; set; }

		[XmlElement(ElementName = "Key")]
		public int Key { get; set; }

		[XmlElement(ElementName = "LastName")]
		public string LastName { get; set; }

		[XmlElement(ElementName = "Sex")]
		public Sex Sex { get; set; }

		/// <summary>
		/// XmlIgnore excludes the stream from XML serialization, so the image is not written and is
		/// null after deserialization.
		/// </summary>
		[XmlIgnore]
		[XmlElement(ElementName = "PatientImage")]
		public Stream PatientImage { get; set; }

		[XmlElement(ElementName = "MetaData")]
		public byte[] MetaData { get; set; }

		#endregion

		#region Methods

		public override string ToString()
		{
			// Key, MetaData and PatientImage are not printed, and a null BirthDate shows as an
			// empty value.
			var output = string.Format("Dump: \r\n" +
			                           "Guid:              {0}\r\n" +
			                           "Lastname:          {1}\r\n" +
			                           "Firstname:         {2}\r\n" +
			                           "Birthdate:         {3}\r\n" +
			                           "Birthplace:        {4}\r\n" +
			                           "Entrydate:         {5}\r\n" +
			                           "ExternalPatientId: {6}\r\n" +
			                           "InternalCardId:    {7}\r\n" +
			                           "Sex:               {8}\r\n" + "---------------------------------", Guid, LastName, FirstName, BirthDate,
			                           BirthPlace, EntryDate, ExternalPatientId, InternalCardId, Sex);
			return output;
		}

		#endregion
	}
}
