/*
 * A key and value pair attached to a device record; the parameterless constructor lets
 * XmlSerializer rebuild each entry inside the record arrays.
 */
using VelnoLin.Tools.Order;
using Evvovik.Api.AppServices.V5.Types.Device;
using System.Xml.Serialization;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    public class UserDefinedInformationDtoInternal
    {
        public UserDefinedInformationDtoInternal()
        { }

        public UserDefinedInformationDtoInternal(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
