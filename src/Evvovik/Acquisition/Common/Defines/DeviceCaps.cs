using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// A data class containing the supported technologies 
    /// (XRAY, ENDO_EASY,...) and programs (NORMAL, UBZ,...).
    /// </summary>
    [Serializable]
    public struct DeviceCaps
    {
        /// <summary>
        /// A struct field, so a default DeviceCaps has a null list. The Add and ToString methods
        /// create the list when it is missing.
        /// </summary>
        [XmlElement(ElementName = "DeviceTechnology")]
        public List<DeviceTechnology> TechnologyList;

        [XmlElement(ElementName = "Appearance")] 
        public DEVICE_APPEARANCE_DESCRIPTION Appearance;

        /// <summary>
        /// Adds a technology to the list of available technologies.
        /// </summary>
        /// <param name="technologyDescription">P2K_DEVICE_TECHNOLOGY_XRAY for instance.</param>
        public void AddTechnology(DEVICE_TECHNOLOGY_DESCRIPTION technologyDescription)
        {
            DeviceTechnology technology = new DeviceTechnology(technologyDescription);

            AddTechnology(technology);
        }

        /// <summary>
        /// Adds a technology to the list of available technologies.
        /// </summary>
        public void AddTechnology(DeviceTechnology deviceTechnology)
        {
            if (TechnologyList == null)
                TechnologyList = new List<DeviceTechnology>();

            TechnologyList.Add(deviceTechnology);
        }

        /// <summary>
        /// Sets the generator appearance flag.
        /// </summary>
        /// <param name="appearance">P2K_DEVICE_APPEARANCE_SENIOR for instance.</param>
        public void SetAppearance(DEVICE_APPEARANCE_DESCRIPTION appearance)
        {
            Appearance = appearance;
        }

        /// <summary>
        /// A text dump of this DeviceCaps instance.
        /// </summary>
        public override string ToString()
        {
            string appearance =
                String.Format("DeviceCaps dump: \r\nAppearance: {0}\r\n", Appearance);

            string technologies = "";
            if (TechnologyList == null)
                TechnologyList = new List<DeviceTechnology>();

            foreach (DeviceTechnology technology in TechnologyList)
            {
                technologies += String.Format("{0}\r\n", technology);
            }

            technologies += "----------------------";

            return string.Format("{0}Technologies:\r\n{1}\r\n===============================", appearance, technologies);
        }

        /// <summary>
        /// Returns false when TechnologyList was never created, for example on a
        /// default struct with no technology added.
        /// </summary>
        public bool HasTechnology(DEVICE_TECHNOLOGY_DESCRIPTION technology)
        {
            if (TechnologyList == null)
                return false;

            foreach (var t in TechnologyList)
            {
                if (t.TechnologyDesc == technology)
                    return true;
            }
            return false;
        }
    }

    [Serializable]
    public struct DevicePort
    {
        public DevicePortName Name;
        public int Value;

        public override string ToString()
        {
            return string.Format("Port name: {0} | Value: {1}", Name, Value);
        }
    }
}
