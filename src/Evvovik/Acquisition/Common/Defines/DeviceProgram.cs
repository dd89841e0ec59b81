/*
 * Describes one device program as a technology, a program function id, a list of option ids and a
 * list of preselection key-value parameters, all mapped to XML elements. The constructors differ
 * in which lists they create. The Add methods create a missing list on first use, so callers can
 * add items whichever constructor was used. ToString dumps the program and its options for logs.
 * InRange tests the program id against an inclusive band.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class DeviceProgram
    {
        //Represents a program, for instance, NORMAL, etc.

        [XmlElement(ElementName = "Technology")] 
        public DEVICE_TECHNOLOGY_DESCRIPTION Technology;

        [XmlElement(ElementName = "Program")] 
        public P2K_EO_FCTID_TYPE Program;

        /// <summary>
        /// Fctids for program-specific options like parameter override
        /// </summary>
        [XmlElement(ElementName = "Option")] 
        public List<P2K_EO_FCTID_TYPE> OptionList;

        /// <summary>
        /// Each list item is written as its own repeated PreselectionParam element, with no
        /// wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "PreselectionParam")]
        public List<PreselectionParam> PreselectionParamList;

        /// <summary>
        /// The parameterless constructor, which XmlSerializer needs, is the only one that creates
        /// PreselectionParamList; the other constructors leave it null until AddPreselectionParam
        /// runs.
        /// </summary>
        public DeviceProgram()
        {
            OptionList = new List<P2K_EO_FCTID_TYPE>();
            PreselectionParamList = new List<PreselectionParam>();
        }

        public DeviceProgram(P2K_EO_FCTID_TYPE program)
        {
            Program = program;
            OptionList = new List<P2K_EO_FCTID_TYPE>();
        }

        /// <summary>
        /// Stores the caller's list reference as it is, so later changes through either reference
        /// show in both, and a null list stays null until AddOption.
        /// </summary>
        public DeviceProgram(P2K_EO_FCTID_TYPE program, List<P2K_EO_FCTID_TYPE> optionList)
        {
            Program = program;
            OptionList = optionList;
        }

        public DeviceProgram(DEVICE_TECHNOLOGY_DESCRIPTION technology, P2K_EO_FCTID_TYPE program,
                             List<P2K_EO_FCTID_TYPE> optionList)
        {
            Technology = technology;
            Program = program;
            OptionList = optionList;
        }

        /// <summary>
        /// Adds an option to the option list.
        /// </summary>
        /// <param name="option">The option to be added.</param>
        public void AddOption(P2K_EO_FCTID_TYPE option)
        {
            if (OptionList == null)
                OptionList = new List<P2K_EO_FCTID_TYPE>();

            OptionList.Add(option);
        }

        public void AddPreselectionParam(PreselectionParam preselectionParam)
        {
            if (PreselectionParamList == null)
                PreselectionParamList = new List<PreselectionParam>();

            PreselectionParamList.Add(preselectionParam);
        }

        /// <summary>
        /// A text dump of this instance.
        /// </summary>
        public override string ToString()
        {
            string programInfo = string.Format("Program: {0}\r\nOptions:", Program);
            string optionsInfo = string.Empty;

            if (OptionList == null)
            {
                optionsInfo += "(list is null)";
            }
            else
            {
                foreach (P2K_EO_FCTID_TYPE option in OptionList)
                {
                    optionsInfo += string.Format("{0}\r\n", option);
                }
            }

            optionsInfo += "----------------------";

            return string.Format("{0}\r\n{1}", programInfo, optionsInfo);
        }

        /// <summary>
        /// Both bounds are inclusive and compared by enum value: with bounds 10 and 20, programs 10
        /// and 20 are in range and 21 is not. If the lower bound exceeds the upper bound, no
        /// program is in range.
        /// </summary>
        public bool InRange(P2K_EO_FCTID_TYPE lowerType, P2K_EO_FCTID_TYPE upperType)
        {
            if (lowerType <= Program && Program <= upperType)
                return true;
            return false;
        }
    }
}
