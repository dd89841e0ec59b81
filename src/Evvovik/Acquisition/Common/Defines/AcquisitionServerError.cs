/*
 * Holds one error as a name, numeric code, message, details and UTC time, marked for both XML and
 * data-contract serialization. The copying constructors duplicate every field but can give the
 * copy a new name, which AcquisitionServerStatus uses to relabel errors it takes over from a
 * child. Only the four-value constructor stamps the current time. AcquisitionServerErrorExt pairs
 * one such error with a client id string.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    [DataContract]
    public class AcquisitionServerError
    {
        [XmlElement(ElementName="Name")]
        [DataMember]
        public string Name {get; set;}

        [XmlElement(ElementName="ErrorCode")]
        [DataMember]
        public int ErrorCode {get; set;}

        [DataMember]
        [XmlElement(ElementName="ErrorMessage")]
        public string ErrorMessage {get; set;}

        [XmlElement(ElementName="ErrorDetails")]
        [DataMember]
        public string ErrorDetails {get; set;}

        [XmlElement(ElementName="TimeStampUtc")]
        [DataMember]
        public DateTime TimeStampUtc {get; set;}

        /**
         * Constructor.
         **/
        public AcquisitionServerError() : this(string.Empty) { }

        /**
         * Constructor.
         **/
        public AcquisitionServerError(string name)
        {
            Name = name;
            ErrorCode = 0;
            // TimeStampUtc is left at its default, DateTime.MinValue, so the name-only and
            // parameterless constructors produce an unstamped error.
            ErrorMessage = ErrorDetails = string.Empty;
        }

        /**
         * Constructor.
         **/
        public AcquisitionServerError(AcquisitionServerError error) : this (error.Name, error) { }

        /**
         * Constructor.
         **/
        public AcquisitionServerError(string name, AcquisitionServerError error)
        {
            // Only the name comes from the argument. The source's timestamp is kept, not renewed,
            // so a relabelled copy still shows when the error first arose. A null source throws on
            // the first property read.
            Name = name;
            ErrorCode = error.ErrorCode;
            ErrorDetails = error.ErrorDetails;
            ErrorMessage = error.ErrorMessage;
            TimeStampUtc = error.TimeStampUtc;
        }

        /**
         * Constructor.
         **/
        public AcquisitionServerError(string name, int errorCode, string errorMessage, string errorDetails)
        {
            Name = name;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            ErrorDetails = errorDetails;
            TimeStampUtc = DateTime.UtcNow;
        }

        /**
         * Works like a string serializer
         **/
        public override string ToString()
        {
            // The code is printed as uppercase hex without padding, so 0x00bb0002 reads 0xBB0002.
            // The time uses the sortable "u" pattern, and each field is followed by a blank line.
            string strRet = string.Format("Name:         {0}\r\n\r\nErrorCode:    0x{1:X}\r\n\r\nErrorMessage: {2}\r\n\r\nErrorDetails: {3}\r\n\r\nTimeStampUtc: {4}\r\n\r\n", 
                Name, ErrorCode, ErrorMessage, ErrorDetails, TimeStampUtc.ToString("u"));

            return strRet;        
        }


    }

    [Serializable]
    [DataContract]
    public class AcquisitionServerErrorExt
    {
        /// <summary>
        /// These are public fields with [DataMember] on a [DataContract] type, so the data
        /// contract serializer includes them.
        /// </summary>
        [DataMember]
        public AcquisitionServerError Error;
        [DataMember]
        public string ClientId;
    }
}
