/*
 * Carries details of the most recently recorded image for XML exchange. These are the session and
 * order ids, patient names, birth date and guid, and recording date and time kept as text. It also
 * holds card and database ids, machine name, indication, a rescue flag and the device program. It
 * has no behaviour beyond setting starting values in its constructor.
 */
using System;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines
{
	[Serializable]
	public class LastImageDetailsResult
	{
		#region constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public LastImageDetailsResult()
		{
			// Text fields start empty rather than null so readers can use them without null
			// checks; SessionId is the exception and starts null, while the Guid fields start as
			// Guid.Empty.
			LastName = "";
			FirstName = "";
			BirthDate = "";
			RecordingDate = "";
			RecordingTime = "";
			Doctor = "";
			CardId = "";
			DBID = "";
			PCName = "";
			Indication = "";
			// A fresh DeviceProgram is created so a newly built object never has a null program.
			DeviceProgram = new DeviceProgram();
		}

		#endregion constructors

		#region properties

		[XmlElement(ElementName = "SessionId")]
		public string SessionId { get; set; }

		[XmlElement(ElementName = "OrderId")]
		public Guid OrderId { get; set; }

		[XmlElement(ElementName = "LastName")]
		public string LastName { get; set; }

		[XmlElement(ElementName = "FirstName")]
		public string FirstName { get; set; }

		[XmlElement(ElementName = "BirthDate")]
		public string BirthDate { get; set; }

		[XmlElement(ElementName = "PatientGuid")]
		public Guid PatientGuid { get; set; }

		[XmlElement(ElementName = "RecordingDate")]
		public string RecordingDate { get; set; }

		[XmlElement(ElementName = "RecordingTime")]
		public string RecordingTime { get; set; }

		[XmlElement(ElementName = "Doctor")]
		public string Doctor { get; set; }

		[XmlElement(ElementName = "CardId")]
		public string CardId { get; set; }

		[XmlElement(ElementName = "DBID")]
		public string DBID { get; set; }

		[XmlElement(ElementName = "PCName")]
		public string PCName { get; set; }

		[XmlElement(ElementName = "Indication")]
		public string Indication { get; set; }

		[XmlElement(ElementName = "IsRescueImage")]
		public bool IsRescueImage { get; set; }

		[XmlElement(ElementName = "DeviceProgram")]
		public DeviceProgram DeviceProgram { get; set; }

		#endregion properties
	}
}
