using System;
using System.Linq;
using System.Xml.Serialization;

using Evvovik.Acquisition.Common.Defines;

namespace Evvovik.Acquisition.Common.Defines.Order
{
    /// <summary>
    /// Contains result data from FENTERIX for  
    /// an Order instance.
    /// </summary>
    [Serializable]
    public class DeviceResult
    {
        [XmlElement(ElementName = "Result")] 
        public byte[] Result;

        [XmlElement(ElementName = "ResultType")]
        public string ResultType { get; set; }

        public DeviceResult()
        {
        }
    }
}
