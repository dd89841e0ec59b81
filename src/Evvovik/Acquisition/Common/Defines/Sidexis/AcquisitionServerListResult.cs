/*
 * Wraps a list of acquisition servers for XML exchange; the list is null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Sidexis
{
	[Serializable]
	public class AcquisitionServerListResult
	{
		[XmlElement(ElementName = "AcquisitionServerList")]
		public List<AcquisitionServer> AcquisitionServerList { get; set; }
	}
}
