/*
 * Holds a data container's location, metadata, state, device program and patient id as an
 * XML-serializable record. It can write itself as XML into the folder named by FullPath, and it
 * equals another container when path and type match.
 */
using System;
using System.Reflection.Emit;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class DataContainer
    {
        #region Properties

        [XmlElement(ElementName = "FullPath")]
        public string FullPath { get; set; }

        [XmlElement(ElementName = "RootPath")]
        public string RootPath { get; set; }

        [XmlElement(ElementName = "DateCreated")]
        public DateTime CreationDate { get; set; }

        [XmlElement(ElementName = "Comment")]
        public string Comment { get; set; }

        [XmlElement(ElementName = "Type")]
        public DATACONTAINER_TYPE Type { get; set; }

        [XmlElement(ElementName = "Creator")]
        public string Creator { get; set; }

        [XmlElement(ElementName = "State")]
        public DATACONTAINER_STATE State { get; set; }

        [XmlElement(ElementName = "Version")]
        public string Version { get; set; }

        [XmlElement(ElementName = "DeviceProgram")]
        public DeviceProgram DeviceProgram { get; set; }

        [XmlElement(ElementName = "PatientId")]
        public Guid PatientId { get; set; }

        #endregion
        public override string ToString()
        {
            // CreationDate and Comment are left out of the text. DeviceProgram shows its Program
            // value, or "null" when no program is set.
            string info = string.Format("FullPath:      \"{0}\"\r\nRootPath:      \"{1}\"\r\nType:          {2}\r\nCreator:       {3}\r\nVersion:       {4}\r\nState:         {5}\r\nDeviceProgram: {6}\r\nPatientId:     {7}\r\n-------------------------",
                FullPath, RootPath, Type, Creator, Version, State, ((DeviceProgram != null) ? DeviceProgram.Program.ToString() : "null"), PatientId);

            return info;
        }
        #region Serialization

        public void Serialize()
        {
            // The file name is appended with no separator, so FullPath must end in one;
            // "C:\data\x\" gives "C:\data\x\DataContainer.xml".
            string path = System.IO.Path.GetFullPath(FullPath) + @"DataContainer.xml";

            // File.Create replaces any existing file at that path.
            System.IO.FileStream fs = System.IO.File.Create(path);
            XmlSerializer ser = new XmlSerializer(this.GetType());
            ser.Serialize(fs, this);
            fs.Close();
        }

        #endregion

        #region Equals

        public bool Equals(DataContainer y)
        {
            bool retVal = false;
            if (y != null)
            {
                DataContainer x = this;
                // Only FullPath and Type are compared, so containers that differ in date, state or
                // patient still count as equal.
                retVal = x.FullPath == y.FullPath && x.Type == y.Type;
            }
            return retVal;
        }

        public override bool Equals(object other)
        {
            return Equals(other as DataContainer);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields Equals uses, so equal containers get equal hashes. A null
            // path leaves just the enum's integer value.
            return ((FullPath == null) ? ((int)Type) : (FullPath.GetHashCode() ^ (int)Type));
        }

        #endregion
    }
}
