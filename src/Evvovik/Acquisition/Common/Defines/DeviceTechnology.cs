using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class DeviceTechnology
    {
        /// <summary>
        /// The technologies name, for instance, X-ray, Ysio-Endo-Easy,...
        /// </summary>
        [XmlElement(ElementName = "Name")] 
        public DEVICE_TECHNOLOGY_DESCRIPTION TechnologyDesc { get; set; }

        [XmlElement(ElementName = "DeviceProgram")] 
        public List<DeviceProgram> ProgramList;

        [XmlElement(ElementName = "DeviceServiceProgram")]
        public List<DeviceProgram> ServiceProgramList;

        public DeviceTechnology()
        {
            TechnologyDesc = DEVICE_TECHNOLOGY_DESCRIPTION.P2K_DEVICE_TECHNOLOGY_INVALID;
            ProgramList = new List<DeviceProgram>();
            ServiceProgramList = new List<DeviceProgram>();
        }

        public DeviceTechnology(DEVICE_TECHNOLOGY_DESCRIPTION technologyDesc)
        {
            TechnologyDesc = technologyDesc;
            ProgramList = new List<DeviceProgram>();
            ServiceProgramList = new List<DeviceProgram>();
        }

        /// <summary>
        /// ServiceProgramList stays null with this constructor, and ToString then skips it. Add
        /// programs with AddServiceProgram, which creates the list when needed.
        /// </summary>
        public DeviceTechnology(DEVICE_TECHNOLOGY_DESCRIPTION technologyDesc, List<DeviceProgram> programList)
        {
            TechnologyDesc = technologyDesc;
            ProgramList = programList;
        }

        public DeviceTechnology(DEVICE_TECHNOLOGY_DESCRIPTION technologyDesc, List<DeviceProgram> programList, List<DeviceProgram> serviceProgramList)
        {
            TechnologyDesc = technologyDesc;
            // Both lists are stored by reference, not copied, and may be null.
            ProgramList = programList;
            ServiceProgramList = serviceProgramList;
        }

        /// <summary>
        /// Adds a program to the list.
        /// </summary>
        /// <param name="program">The program to be added.</param>
        public void AddProgram(DeviceProgram program)
        {
            if (ProgramList == null)
                ProgramList = new List<DeviceProgram>();
                
            ProgramList.Add(program);
        }

        /// <summary>
        /// Adds a service program to the service program list.
        /// </summary>
        /// <param name="serviceProgram">The service program to be added.</param>
        public void AddServiceProgram(DeviceProgram serviceProgram)
        {
            if (ServiceProgramList == null)
                ServiceProgramList = new List<DeviceProgram>();

            ServiceProgramList.Add(serviceProgram);
        }

        /// <summary>
        /// A text dump of this instance.
        /// </summary>
        public override string ToString()
        {

            string technologyInfo = string.Format("Technology: {0}\r\nPrograms:", TechnologyDesc);
            string programsInfo = "";

            foreach (DeviceProgram program in ProgramList)
            {
                programsInfo += string.Format("{0}\r\n", program);
            }

            programsInfo += "----------------------";

            string serviceProgramsInfo = "";

            if (ServiceProgramList != null)
            {
                foreach (DeviceProgram serviceProgram in ServiceProgramList)
                {
                    serviceProgramsInfo += string.Format("{0}\r\n", serviceProgram);
                }
            }

            serviceProgramsInfo += "----------------------";

            return string.Format("{0}\r\n{1}\r\n{2}", technologyInfo, programsInfo, serviceProgramsInfo);
        }
    }
}
