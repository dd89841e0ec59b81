/*
 * Holds one informational notice as a name, numeric code, message and details for XML
 * serialization. Unlike the error record it carries no timestamp and has no data-contract
 * attributes. The copy constructor duplicates all four fields, and ToString renders them as
 * labelled blocks.
 */
using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class AcquisitionServerInfo
    {
        [XmlElement(ElementName="Name")]
        public string Name { get; set; }

        [XmlElement(ElementName="InfoCode")]
        public int InfoCode { get; set; }

        [XmlElement(ElementName="InfoMessage")]
        public string InfoMessage { get; set; }

        [XmlElement(ElementName="InfoDetails")]
        public string InfoDetails { get; set; }

        /**
         * Constructor.
         **/
        public AcquisitionServerInfo(string name) {
            Name = name;
            InfoCode = 0;
            InfoMessage = "";
            InfoDetails = "";
        }

        /**
         * Constructor.
         **/
        public AcquisitionServerInfo(string name, int infoCode, string infoMessage, string infoDetails) {

            Name = name;
            InfoCode = infoCode;
            InfoMessage = infoMessage;
            InfoDetails = infoDetails;
        }

        /**
         * Copy Constructor.
         **/
        public AcquisitionServerInfo(AcquisitionServerInfo info)
        {
            // A null source throws on the first property read.
            InfoCode = info.InfoCode;
            InfoDetails = info.InfoDetails;
            InfoMessage = info.InfoMessage;
            Name = info.Name;
        }

        /**
         * Works like a string serializer
         **/
        public override string ToString()
        {
            // The code is printed in decimal, not hex as errors are, so 0x00540404 appears as
            // 5506052.
            string strRet = string.Format("Name:        {0}\r\n\r\nInfoCode:    {1}\r\n\r\nInfoMessage: {2}\r\n\r\nInfoDetails: {3}\r\n\r\n", 
                Name, InfoCode, InfoMessage, InfoDetails);
            return strRet;
        }
    }

}
