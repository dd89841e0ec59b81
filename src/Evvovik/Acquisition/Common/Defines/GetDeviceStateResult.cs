/*
 * Holds a device status snapshot exchanged as XML: network address, state enum, demo mode, info
 * code, and software version and revision, each written under an element of the same name. Being a
 * struct, it is copied on assignment and defaults to zero numbers and a null address.
 */
using System;
using System.Xml.Serialization;
using VelnoLin.Api.DeviceService.V2.Types.Enumerations;
using Evvovik.Acquisition.Common.Defines.Media;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines
{
	[Serializable]
	public struct GetDeviceStateResult
	{
		[XmlElement(ElementName = "IpAddress")]
		public string IpAddress { get; set; }

		[XmlElement(ElementName = "DeviceState")]
		public DEVICE_STATES DeviceState { get; set; }

		[XmlElement(ElementName = "DemoMode")]
		public int DemoMode { get; set; }

		[XmlElement(ElementName = "InfoCode")]
		public int InfoCode { get; set; }

		[XmlElement(ElementName = "SwVersion")]
		public int SwVersion { get; set; }

		[XmlElement(ElementName = "SwRevision")]
		public int SwRevision { get; set; }

		public override string ToString()
		{
			// Builds a multi-line dump with one labelled field per line, ending in a dashed
			// separator with no trailing line break; a null IpAddress prints as empty text.
			var output = string.Format("Dump:         \r\n" +
			                           "IpAddress:      {0}\r\n" +
			                           "DeviceState:    {1}\r\n" +
			                           "DemoMode:       {2}\r\n" +
			                           "InfoCode:       {3}\r\n" +
			                           "SwVersion:      {4}\r\n" +
			                           "SwRevision:     {5}\r\n" + "---------------------------------", IpAddress, DeviceState, DemoMode, InfoCode,
			                           SwVersion, SwRevision);
			return output;
		}
	}
}
