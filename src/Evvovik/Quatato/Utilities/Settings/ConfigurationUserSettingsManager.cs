/*
 * Edits the user-settings part of one .NET configuration XML file at a time. Settings are stored
 * as configuration/userSettings/group/setting[@name]/value. Load remembers the path and group,
 * parses the file if it exists and finds the userSettings and group elements. Get and Set then act
 * on the group's setting children, and Save writes the document back. When the file or any level
 * is missing, writing builds the chain root→userSettings→group. It also declares the group under
 * configSections/sectionGroup so the framework configuration system accepts the section.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace Evvovik.Quatato.Utilities.Settings
{
    public class ConfigurationUserSettingsManager
    {  
        private string configFilePath;
        /// <summary>
        /// Null after Load of a file that does not exist; the create methods build the document on
        /// first write.
        /// </summary>
        private XDocument doc;
        private XElement root;
        /// <summary>
        /// Null when the loaded file lacks the group; reads then return empty results and the first
        /// write creates it.
        /// </summary>
        private XElement specialSettingsElement;
        private string specialSettingsName;
        private XElement userSettingsElement;


        /// <summary>
        /// Assumes every setting element has a name attribute; the result is a snapshot list, so
        /// entries can be removed while iterating it.
        /// </summary>
        public IList<string> GetAllSettingNames()
        {
            if (specialSettingsElement == null)
            {
                return new List<string>();
            }

            var settingNames = from settingElement in specialSettingsElement.Elements("setting")
                               select settingElement.Attribute("name").Value;
            return settingNames.ToList();
        }

        public string GetSettingValue(string settingName)
        {
            if (specialSettingsElement == null)
            {
                return null;
            }
            XElement settingElement = GetSettingElement(settingName);
            if (settingElement == null) 
            {
                return null;
            }

            // Returns the text of the value child, so an entry stored as an empty element reads as
            // an empty string, not null.
            return settingElement.Element("value").Value;
        }

        /// <summary>
        /// Replaces all previous state, and edits not yet saved from an earlier file are lost.
        /// </summary>
        public void Load(string configFilePath, string specialSettingsName)
        {
            this.configFilePath = configFilePath;
            this.specialSettingsName = specialSettingsName;

            // A missing file is not an error: the state is cleared so that reads return nothing
            // and a later Save creates the file.
            if (!File.Exists(configFilePath))
            {
                doc = null;
                root = null;
                userSettingsElement = null;
                specialSettingsElement = null;
                return;
            }

            doc = XDocument.Load(configFilePath);
            root = doc.Root;
            userSettingsElement = GetUserSettingsElement();
            // The group is searched only inside userSettings, so a same-named element elsewhere in
            // the file is ignored.
            specialSettingsElement = userSettingsElement == null ? null : GetSpecialSettingsElement(this.specialSettingsName);
        }

        /// <summary>
        /// Save requires an earlier Load, which is the only place the path is set.
        /// </summary>
        public void Save()
        {
            if (configFilePath == null)
            {
                throw new System.ArgumentNullException("no config file path be defined");
            }
            // With nothing loaded and nothing set, this still builds root, userSettings, an empty
            // group element and its section declaration, so Save always writes a well-formed
            // skeleton.
            if (doc == null)
            {
                CreateSpecialSettingsElement();
            }

            string directoryPath = Path.GetDirectoryName(configFilePath);
            // Creates missing folders first, since a new version's user folder may not exist yet.
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            if (!File.Exists(configFilePath))
            {
                File.Create(configFilePath).Close();
            }
            doc.Save(configFilePath);
        }

        /// <summary>
        /// A null value means delete: the entry is removed if present, and nothing is created.
        /// </summary>
        public void SetSettingValue(string settingName, string value)
        {
            XElement settingElement = GetSettingElement(settingName);

            if (value == null) 
            {
                if (settingElement != null)
                {
                    settingElement.Remove();
                }
                return;
            }
            // A new entry is appended with serializeAs "String", creating the group element and
            // its declaration when needed.
            if (settingElement == null)
            {
                CreateSettingElement(settingName, value);
                return;
            }

            settingElement.SetElementValue("value", value);
        }


        /// <summary>
        /// Assigns root before creating the document, because CreateDocument wraps the current
        /// root.
        /// </summary>
        private XElement CreateConfigRootElement()
        {
            root = new XElement("configuration"); 

            if (doc == null)
            {
                doc = CreateDocument();
            }

            return root;
        }

        private XDocument CreateDocument()
        {
            doc = new XDocument(root);
            return doc;
        }

        /// <summary>
        /// The sectionGroup entry registers userSettings with the framework's UserSettingsGroup
        /// type.
        /// </summary>
        private XElement CreateSectionGroupElement()
        {
            XElement sectionGroupElement = new XElement("sectionGroup");
            sectionGroupElement.Add(new XAttribute("name", "userSettings"));
            sectionGroupElement.Add(new XAttribute("type", "System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
            return sectionGroupElement;
        }

        private XElement CreateSettingElement(string settingName, string value)
        {
            XElement settingElement = new XElement("setting");
            settingElement.SetAttributeValue("name", settingName);
            settingElement.SetAttributeValue("serializeAs", "String");
            settingElement.SetElementValue("value", value);

            if (specialSettingsElement == null)
            {
                specialSettingsElement = CreateSpecialSettingsElement();
            }
            specialSettingsElement.Add(settingElement);
            return settingElement;
        }

        /// <summary>
        /// The section entry lets the framework read the group as a ClientSettingsSection that can
        /// be defined at user level.
        /// </summary>
        private XElement CreateSpecialSettingSection(string specialSettingsName)
        {
            XElement specialSettingSection = new XElement("section");
            specialSettingSection.Add(new XAttribute("name", specialSettingsName));
            specialSettingSection.Add(new XAttribute("type", "System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
            specialSettingSection.Add(new XAttribute("allowExeDefinition", "MachineToLocalUser"));
            specialSettingSection.Add(new XAttribute("requirePermission", "false"));
            return specialSettingSection;
        }


        /// <summary>
        /// Order matters: the group element is attached under userSettings, which is created under
        /// root if missing, and the section is declared afterwards, once root exists.
        /// </summary>
        private XElement CreateSpecialSettingsElement()
        {
            specialSettingsElement = new XElement(specialSettingsName);
            if (userSettingsElement == null)
            {
                userSettingsElement = CreateUserSettingsElement();
            }
            userSettingsElement.Add(specialSettingsElement);
            RegisterSpecialUserSettingsSection(specialSettingsName);
            return specialSettingsElement;
        }

        private XElement CreateUserSettingsElement()
        {
            userSettingsElement = new XElement("userSettings");
            if (root == null)
            {
                root = CreateConfigRootElement();
            }
            root.Add(userSettingsElement);
            return userSettingsElement;
        }

        /// <summary>
        /// The returned sequence is a deferred query, so each enumeration sees root's current
        /// children.
        /// </summary>
        private IEnumerable<XElement> GetConfigSectionElements()
        {
            IEnumerable<XElement> configSectionsElements = from configSectionsElement in root.Elements("configSections")
                                                           select configSectionsElement;

            // configSections is inserted as the first child of configuration, the position the
            // framework configuration system requires.
            if (configSectionsElements.Count() == 0)
            {
                XElement elem = new XElement("configSections");
                root.AddFirst(elem);
                configSectionsElements = from configSectionsElement in root.Elements("configSections")
                                         select configSectionsElement;
            }
            return configSectionsElements;
        }

        /// <summary>
        /// Collects userSettings groups from every configSections element, not just the first.
        /// </summary>
        private List<XElement> GetSectionGroupElements(IEnumerable<XElement> configSectionsElements)
        {
            List<XElement> sectionGroupElements = new List<XElement>();
            foreach(XElement configSectionsElement in configSectionsElements)
            {
                var groups = from sectionGroupElement in configSectionsElement.Elements("sectionGroup")
                              where sectionGroupElement.Attribute("name") != null && sectionGroupElement.Attribute("name").Value == "userSettings"
                              select sectionGroupElement;
                sectionGroupElements.AddRange(groups.ToList());
            }

            return sectionGroupElements;
        }

        /// <summary>
        /// Matches the first setting whose name attribute equals the argument exactly, so names are
        /// case-sensitive.
        /// </summary>
        private XElement GetSettingElement(string settingName)
        {
            if (specialSettingsElement == null)
            {
                return null;
            }

            var specificSetPoints = from settingElement in specialSettingsElement.Elements("setting")
                                    where settingElement.Attribute("name").Value == settingName
                                    select settingElement;

            if (specificSetPoints.Count() != 0)
            {
                return specificSetPoints.First();
            }
            return null;
        }

        private XElement GetSpecialSettingsElement(string specialSettingsName)
        {
            // Descendants matches at any depth under userSettings, and the first match is used.
            var desendantsElements = from specialSettinElement in userSettingsElement.Descendants(specialSettingsName)
                                    select specialSettinElement;
            if (desendantsElements.Count() != 0)
            {
                return desendantsElements.First();
            }
            return null;
        }

        private XElement GetSpecialSettingsSection(IEnumerable<XElement> sectionGroupElements, string specialSettingsName)
        {
            foreach (XElement sectionGroupElement in sectionGroupElements)
            {
                var specialSettingsListElement = from sectionElement in sectionGroupElement.Elements("section")
                                           where sectionElement.Attribute("name") != null && sectionElement.Attribute("name").Value == specialSettingsName
                                           select sectionElement;

                if (specialSettingsListElement.Count() != 0)
                {
                    return specialSettingsListElement.First();
                }
            }
            return null;
        }

        private XElement GetUserSettingsElement()
        {
            // Searches all of root's descendants and takes the first userSettings found.
            var elem = from userSettingsElement in root.Descendants("userSettings")
                       select userSettingsElement;
            if (elem.Count() != 0)
            {
                return elem.First();
            }
            return null;
        }

        /// <summary>
        /// An empty or null group name registers nothing.
        /// </summary>
        private void RegisterSpecialUserSettingsSection(string specailSettingsName)
        {
            if (string.IsNullOrEmpty(specailSettingsName))
            {
                return;
            }

            var configSectionElements = GetConfigSectionElements();

            var sectionGroupElements = GetSectionGroupElements(configSectionElements);

            // With no userSettings sectionGroup, one is added to the first configSections element
            // and used for the lookup below.
            if (sectionGroupElements.Count == 0)
            {
                var configSectionElement = configSectionElements.First();
                var sectionGroupElement = CreateSectionGroupElement();
                configSectionElement.Add(sectionGroupElement);
                sectionGroupElements.Add(sectionGroupElement);
            }

            // The section is added only if no group already declares it, so repeated saves do not
            // duplicate the declaration.
            var specialSettingsSectionElement = GetSpecialSettingsSection(sectionGroupElements, specialSettingsName);
            if (specialSettingsSectionElement == null)
            {
                specialSettingsSectionElement = CreateSpecialSettingSection(specialSettingsName);
                sectionGroupElements.First().Add(specialSettingsSectionElement);
            }
        }


    }
}
