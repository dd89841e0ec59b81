/*
 * Reports the progress of a software update for XML exchange: state and result text, per-version
 * details, update state, device id, current and total progress counters and a protocol file name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines
{
	[Serializable]
	public class SwUpdateResult
	{
		#region constructor

		public SwUpdateResult()
		{
			// The version list starts empty rather than null, so callers can add to or iterate it
			// without a null check.
			SwUpdateVersionInfoList = new List<SwUpdateVersionInfo>();
		}

		#endregion constructor


		[XmlElement(ElementName = "State")]
		public string State { get; set; }

		[XmlElement(ElementName = "Result")]
		public string Result { get; set; }

		/// <summary>
		/// XmlElement on a list field writes each item as a repeated SwUpdateVersionInfo element
		/// with no wrapping container element.
		/// </summary>
		[XmlElement(ElementName = "SwUpdateVersionInfo")]
		public List<SwUpdateVersionInfo> SwUpdateVersionInfoList;

		[XmlElement(ElementName = "SwUpdateState")]
		public string SwUpdateState { get; set; }

		[XmlElement(ElementName = "DeviceId")]
		public string DeviceId { get; set; }

		[XmlElement(ElementName = "ProgressCurrent")]
		public int ProgressCurrent { get; set; }

		[XmlElement(ElementName = "ProgressTotal")]
		public int ProgressTotal { get; set; }

		[XmlElement(ElementName = "ProtocolFile")]
		public string ProtocolFile { get; set; }
	}
}
