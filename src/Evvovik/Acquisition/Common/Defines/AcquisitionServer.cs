/*
 * Describes a server by name, IP address and port, and can be copied, formatted for display and
 * serialized as XML elements. The display methods build on each other: GetNameIpAddressPort puts
 * the result of GetIpAddressPort in parentheses after a non-empty name. Two instances are equal
 * when their IP address and port match, whatever their names. The hash code uses the same two
 * fields, so equal instances hash alike.
 */
using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class AcquisitionServer : IEquatable<AcquisitionServer>
    {
        [XmlElement(ElementName = "Namespace")]
        public static string NAMESPACE = "AcquisitionServer";
        public static int ACQUISITIONSERVER_WEBSERVICEPORT = 52837;

        public AcquisitionServer()
        {
            
        }
        /// <summary>
        /// Copies all three instance properties; a null source throws ArgumentNullException.
        /// </summary>
        public AcquisitionServer(AcquisitionServer acquisitionServer)
        {
            if (acquisitionServer == null)
            {
                throw new ArgumentNullException("acquisitionServer");
            }

            Name = acquisitionServer.Name;
            IpAddress = acquisitionServer.IpAddress;
            Port = acquisitionServer.Port;
        }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "IpAddress")]
        public string IpAddress { get; set; }

        [XmlElement(ElementName = "Port")]
        public int Port { get; set; }

        public String GetIpAddressPort()
        {
            string returnValue = IpAddress;
            // A zero or negative port is left out, so IpAddress "a" gives "a" with Port 0 and
            // "a:80" with Port 80.
            if (Port > 0)
            {
                returnValue = String.Format("{0}:{1}", IpAddress, Port);
            }
            return returnValue;
        }

        public string GetNameIpAddressPort()
        {
            string returnValue = Name;
            // A null or empty name falls back to the address alone; otherwise the result looks
            // like "srv (a:80)".
            if (String.IsNullOrEmpty(returnValue))
            {
                returnValue = GetIpAddressPort();
            }
            else
            {
                returnValue = string.Format("{0} ({1})", Name, GetIpAddressPort());
            }

            return returnValue;
        }

        public override string ToString()
        {
            return string.Format(@"Name: {0} | IpAddress: {1} | Port: {2}", Name, IpAddress, Port);
        }

        #region IEquatable

        public bool Equals(AcquisitionServer other)
        {
            bool returnValue = false;
            if (other != null)
            {
                returnValue = (IpAddress == other.IpAddress) && (Port == other.Port);
            }
            return returnValue;
        }

        public override bool Equals(Object other)
        {
            return Equals(other as AcquisitionServer);
        }

        public override int GetHashCode()
        {
            // A null address hashes to Port alone, which matches Equals treating two null
            // addresses with the same port as equal.
            if (IpAddress == null)
            {
                return Port;
            }
            return IpAddress.GetHashCode() ^ Port;
        }
        #endregion

    }
}
