/*
 * Wraps one WMI management object that describes a display adapter. The constructor copies nine
 * chosen property values into a string dictionary and then disposes the object. Each string
 * property reads its entry back, and GetAllAvailable lists every public string property as "Name:
 * value" using reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;

namespace VelnoLin.Tools
{
    public class GraphicCardInfo
    {
        private readonly Dictionary<string, string> _propsNameDict;
        public GraphicCardInfo(ManagementBaseObject managementBaseObject)
        {
            // Every key starts as "unknown", so a property missing from the object keeps that text
            // and the getters below never throw.
            _propsNameDict = new Dictionary<string, string>
            {
                { "CurrentNumberOfColors", "unknown" },
                { "AdapterRAM", "unknown" },
                { "Name", "unknown" },
                { "Description", "unknown" },
                { "DriverVersion", "unknown" },
                { "DriverDate", "unknown" },
                { "VideoProcessor", "unknown" },
                { "CurrentHorizontalResolution", "unknown" },
                { "CurrentVerticalResolution", "unknown" }
            };

            PropertyDataCollection.PropertyDataEnumerator enumerator = managementBaseObject.Properties.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    PropertyData _currentProps = enumerator.Current;
                    // Properties that are not pre-seeded are skipped, so the dictionary never
                    // grows beyond its nine keys.
                    if (!_propsNameDict.TryGetValue(_currentProps.Name, out _))
                        continue;
                    // Interpolation turns a null value into an empty string rather than "unknown".
                    _propsNameDict[_currentProps.Name] = $@"{_currentProps.Value}";
                }
            // The object is disposed here, so callers must not use it after constructing this
            // wrapper.
            managementBaseObject.Dispose();
        }
        public string CurrentNumberOfColors => _propsNameDict["CurrentNumberOfColors"];
        public string AdapterRAM => _propsNameDict["AdapterRAM"];
        public string Name => _propsNameDict["Name"];
        public string Description => _propsNameDict["Description"];
        public string DriverVersion => _propsNameDict["DriverVersion"];
        public string DriverDate => _propsNameDict["DriverDate"];
        public string VideoProcessor => _propsNameDict["VideoProcessor"];
        public string CurrentHorizontalResolution => _propsNameDict["CurrentHorizontalResolution"];
        public string CurrentVerticalResolution => _propsNameDict["CurrentVerticalResolution"];
        /// <summary>
        /// Picks up any public string property, so a newly added one is listed without changes
        /// here.
        /// </summary>
        public List<string> GetAllAvailable() => GetType().GetProperties().Where(propertyInfo => propertyInfo.PropertyType == typeof(string)).Select((PropertyInfo property) => $@"{property.Name}: {property.GetValue(this)}").ToList();
    }
}
