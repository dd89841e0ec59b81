using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.DefinesCurrent
{
    /// <summary>
    /// Device description stored as XML. The copy constructor shares ports, capabilities and
    /// components with the source, while hardware set lists are rebuilt.
    /// </summary>
    [Serializable]
    public class Device
    {
        /// <summary>
        /// XmlSerializer skips static members, so this attribute never puts the key into the XML.
        /// </summary>
        [XmlElement(ElementName = "METADATA_KEY")]
        public static string METADATA_KEY = "Evvovik.Acquisition.Common.Defines.Device";
        
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Device class.
        /// </summary>
        /// <param name="copyDevice">Device object to copy.</param>
        public Device(Device copyDevice)
        {
            // Copies field by field. A new field must be added here too, or copies will lose it.
            Guid = copyDevice.Guid;
            DeviceType = copyDevice.DeviceType;
            IpAddress = copyDevice.IpAddress;
            EthernetAddress = copyDevice.EthernetAddress;

            // Ports is null when the source has none. The copy then keeps Ports null as well, so
            // consumers must still test for null.
            if (copyDevice.Ports != null)
            {
                foreach (Defines.DevicePort port in copyDevice.Ports)
                {
                    // Goes through AddDevicePort, so a port name that repeats in the source keeps
                    // only its last entry in the copy.
                    AddDevicePort(port);
                }
            }

            Name = copyDevice.Name;
            Location = copyDevice.Location;
            SubnetMask = copyDevice.SubnetMask;
            StandardGateway = copyDevice.StandardGateway;
            AcquisitionServer = copyDevice.AcquisitionServer;
            DeviceCaps = copyDevice.DeviceCaps;
            Version = copyDevice.Version;
            IconUri = copyDevice.IconUri;

            if (copyDevice.HardwareSets != null)
            {
                foreach (var hardwareSet in copyDevice.HardwareSets)
                {
                    // Each set is wrapped in a new HardwareSet, so adding or removing components
                    // on the copy leaves the source untouched. The component objects are still
                    // shared.
                    HardwareSet newHardwareSet = new HardwareSet(hardwareSet);
                    // AddHardwareSet replaces by name, so two source sets that share a name
                    // collapse into the later one.
                    AddHardwareSet(newHardwareSet);
                }
            }

            SerialNumber = copyDevice.SerialNumber;

            // Copied last, after Version, so a copy keeps both the migrated version and the
            // version it came from.
            MigratedFromVersion = copyDevice.MigratedFromVersion;
        }

        /// <summary>
        /// Initializes a new instance of the Device class.
        /// </summary>
        public Device()
        {
            // Fresh descriptions start at version 2.0. Deserialization calls this constructor too,
            // so a document without a Version element also reads as 2.0.
            Version = 2.0;
        }
     
        #endregion

        #region Properties

        /// <summary>
        /// Version of the device description
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }

        /// <summary>
        /// Version the device description was migrated from
        /// </summary>
        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion { get; set; }

        /// <summary>
        /// Unique id of the device
        /// </summary>
        [XmlElement(ElementName = "Guid")]
        public Guid Guid { get; set; }

        /// <summary>
        /// The type of the device
        /// </summary>
        [XmlElement(ElementName = "DeviceType")]
        public Defines.DEVICE_TYPE DeviceType { get; set; }

        /// <summary>
        /// The IP address of the device
        /// </summary>
        [XmlElement(ElementName = "IpAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// The ethernet address of the device
        /// </summary>
        [XmlElement(ElementName = "EthernetAddress")]
        public string EthernetAddress { get; set; }

        /// <summary>
        /// The ports of the device
        /// </summary>
        [XmlElement(ElementName = "Port")]
        public List<Defines.DevicePort> Ports { get; set; }

        /// <summary>
        /// The name of the device
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// The location of the device
        /// </summary>
        [XmlElement(ElementName = "Location")]
        public string Location { get; set; }

        /// <summary>
        /// The subnet mask of the device
        /// </summary>
        [XmlElement(ElementName = "SubnetMask")]
        public string SubnetMask { get; set; }

        /// <summary>
        /// The serial number of the device
        /// </summary>
        [XmlElement(ElementName = "SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The standard gateway of the device
        /// </summary>
        [XmlElement(ElementName = "StandardGateway")]
        public string StandardGateway { get; set; }

        /// <summary>
        /// The acquisition server of the device
        /// </summary>
        [XmlElement(ElementName = "AcquisitionServer")]
        public Defines.AcquisitionServer AcquisitionServer { get; set; }

        /// <summary>
        /// The capabilities of the device
        /// </summary>
        [XmlElement(ElementName = "DeviceCaps")]
        public Defines.DeviceCaps DeviceCaps { get; set; }

        /// <summary>
        /// The icon uri of the device
        /// </summary>
        [XmlElement(ElementName = "IconUri")]
        public string IconUri { get; set; }

        /// <summary>
        /// The hardware sets of the device
        /// </summary>
        [XmlElement(ElementName = "HardwareSets")]
        public List<HardwareSet> HardwareSets { get; set; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Printable dump of object.
        /// </summary>
        /// <returns>Dump as string.</returns>
        public override string ToString()
        {
            // ToString is used for logging and must never throw. Any formatting failure gives an
            // empty string.
            try
            {
                string ports = string.Empty;

                if (Ports != null && Ports.Count > 0)
                {
                    foreach (var port in Ports)
                    {
                        // Each port goes on its own "- " line, followed by CRLF, so the {2} slot
                        // below already ends with a line break.
                        ports += string.Format("- {0}\r\n", port);
                    }
                }

                // Only Guid, IpAddress, ports, Name and Location go into the dump. The other
                // fields never appear in it.
                return string.Format("Dump:         \r\nGuid:      {0}\r\nIpAddress: {1}\r\nPorts:     \r\n{2}Name:      {3}\r\nLocation:  {4}\r\n---------------------------------", Guid, IpAddress, ports, Name, Location);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Adds a device port to the Ports list.
        /// </summary>
        /// <param name="devicePort">Port to add.</param>
        public void AddDevicePort(Defines.DevicePort devicePort)
        {
            // Ports is created on demand, so a device that never gets a port serializes without
            // any Port elements.
            if (Ports == null)
            {
                Ports = new List<Defines.DevicePort>();
            }

            // Keeps port names unique. An old entry with the same name is dropped before the new
            // one is appended, so a replaced port moves to the end of the list.
            RemoveDevicePortByName(devicePort.Name);

            Ports.Add(devicePort);
        }
        
        /// <summary>
        /// Adds a device port to the Ports list.
        /// </summary>
        /// <param name="portName">Port to add.</param>
        public void AddDevicePort(Defines.DevicePortName portName, int value)
        {
            if (Ports == null)
            {
                Ports = new List<Defines.DevicePort>();
            }

            // Same replace-by-name rule as the other overload. The new port always ends up last.
            RemoveDevicePortByName(portName);

            Ports.Add(new Defines.DevicePort()
                          {
                              Name = portName,
                              Value = value,
                          });
        }

        /// <summary>
        /// Gets a DevicePort by name.
        /// </summary>
        /// <param name="name">Device port name to search for.</param>
        /// <returns>DevicePort with given name or exception when not found.</returns>
        public Defines.DevicePort GetDevicePort(Defines.DevicePortName name)
        {
            // A null Ports list is treated like a name that isn't present, and both throw.
            if (Ports != null)
            {
                for (int i = 0; i < Ports.Count; i++)
                {
                    if (Ports[i].Name == name)
                    {
                        return Ports[i];
                    }
                }
            }

            // Unlike the TryGet methods here, a missing port is an error and never returns null.
            string message = string.Format("Port with name {0} not found!", name);
            throw new Common.Exceptions.ItemNotFoundException(message);
        }

        /// <summary>
        /// Removes a DevicePort by name from the Ports collection.
        /// </summary>
        /// <param name="name">Device port name to remove.</param>
        public void RemoveDevicePortByName(Defines.DevicePortName name)
        {
            if (Ports != null)
            {
                // Removes only the first match. AddDevicePort keeps names unique, but a
                // deserialized list may still hold duplicates.
                for (int i = 0; i < Ports.Count; i++)
                {
                    if (Ports[i].Name == name)
                    {
                        Ports.RemoveAt(i);
                        // Returns right after RemoveAt, so the loop never steps over the element
                        // that moved into index i.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the hardware set indentified by name
        /// </summary>
        /// <param name="hwSet">Hardware set to add</param>
        public void AddHardwareSet(HardwareSet hwSet)
        {
            // Hardware sets are keyed by Name. Adding a set with an existing name replaces the old
            // set, and the new one goes to the end of the list.
            if (HardwareSets == null)
            {
                HardwareSets = new List<HardwareSet>();
            }

            RemoveHardwareSetByName(hwSet.Name);
            HardwareSets.Add(hwSet);
        }

        /// <summary>
        /// Removes the hardware set indentified by name from the device
        /// </summary>
        /// <param name="name">Name of hardware set to remove</param>
        public void RemoveHardwareSetByName(string name)
        {
            if (HardwareSets == null)
            {
                return;
            }

            for (int i = 0; i < HardwareSets.Count; i++)
            {
                HardwareSet hardwareSet = HardwareSets[i];
                // Uses ordinal string comparison. A null name matches only a set whose Name is
                // also null.
                if (hardwareSet.Name == name)
                {
                    HardwareSets.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the first occurence of the hardware set with given type
        /// </summary>
        /// <param name="type">Type of hardware set to remove</param>
        public void RemoveHardwareSetByType(HARDWARE_SET_TYPE type)
        {
            if (HardwareSets == null)
            {
                return;
            }

            // Only the first set of the given type is removed, since several sets may share a type
            // under different names.
            for (int i = 0; i < HardwareSets.Count; i++)
            {
                HardwareSet hardwareSet = HardwareSets[i];
                if (hardwareSet.Type == type)
                {
                    HardwareSets.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Searches the first occurence of the hardware set in the device with given type
        /// </summary>
        /// <param name="type">Type of hardware set to find</param>
        /// <returns>Hardware set with given type or null if not present</returns>
        public HardwareSet TryGetHardwareSetWithType(HARDWARE_SET_TYPE type)
        {
            if (HardwareSets == null)
            {
                return null;
            }

            // Returns the first set of that type in list order. Replacing a set moves it to the
            // end, which can change which set is found.
            for (int i = 0; i < HardwareSets.Count; i++)
            {
                if (HardwareSets[i].Type == type)
                {
                    return HardwareSets[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the sensor type of the device used for pan acquisition.
        /// </summary>
        /// <returns>The sensor type</returns>
        public Defines.SensorType GetSensorTypePan()
        {
            // Ajat is the pan default, used when no pan technology entry matches. Ceph and 3D
            // default to None instead.
            Defines.SensorType res = Defines.SensorType.Ajat;

            // DeviceCaps must not be null here. Only its TechnologyList is checked.
            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var tech in DeviceCaps.TechnologyList)
                {
                    var desc = tech.TechnologyDesc;


                    //
                    // PAN_AND_CEPH
                    //
                    if (desc >= Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_PAN_SERIAL
                        && desc <= Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_PAN_HAMAMATSU_AXONIX)
                    {
                        // Only the two end values of the range are mapped. Any value in between
                        // leaves the loop going, and if nothing else matches the result stays
                        // Ajat.
                        switch ((short)desc)
                        {
                            case (short)Evvovik.Acquisition.Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_PAN_SERIAL:
                                res = Defines.SensorType.Ajat;
                                return res;

                            case (short)Evvovik.Acquisition.Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_PAN_HAMAMATSU_AXONIX:
                                res = Defines.SensorType.Hamamatsu;
                                return res;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the sensor type of the device used for ceph acquisition.
        /// </summary>
        /// <returns>The sensor type</returns>
        public Defines.SensorType GetSensorTypeCeph()
        {
            // None means the device has no ceph technology entry.
            Defines.SensorType res = Defines.SensorType.None;

            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var tech in DeviceCaps.TechnologyList)
                {
                    var desc = tech.TechnologyDesc;


                    //
                    // PAN_AND_CEPH
                    //
                    if (desc >= Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_CEPH_TDI
                        && desc <= (Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_CEPH_TDI+1))
                    {
                        // Worked example: CEPH_TDI+1 minus CEPH_TDI gives 1, which is case 1. Both
                        // offsets give the same result.
                        switch ((short)desc - (short)Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_SENSOR_TECH_CEPH_TDI)
                        {
                            case 0:
                                res = Defines.SensorType.TDI;
                                return res;

                            case 1:
                                res = Defines.SensorType.TDI;
                                return res;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the sensor type of the device used for 3D acquisition.
        /// </summary>
        /// <returns>The sensor type</returns>
        public Defines.SensorType GetSensorType3D()
        {
            Defines.SensorType res = Defines.SensorType.None;

            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var tech in DeviceCaps.TechnologyList)
                {
                    var desc = tech.TechnologyDesc;

                    // Only an exact match on the first 3D technology value counts as Hamamatsu.
                    // Any other 3D value gives None.
                    if (desc == Common.Defines.DEVICE_TECHNOLOGY_DESCRIPTION.P2K_VOL3D_TECHNOLOGY_FIRST)
                    {
                        res = Defines.SensorType.Hamamatsu;
                        return res;
                    }
                }
            }
            return res;
        }


        #endregion
    }


    /// <summary>
    /// Represents a list of hardware components
    /// </summary>
    [Serializable]
    public class HardwareSet
    {
        #region Properties

        /// <summary>
        /// The type of the hardware set
        /// </summary>
        [XmlElement(ElementName = "Type")]
        public HARDWARE_SET_TYPE Type { get; set; }

        /// <summary>
        /// The name of the hardware set
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// The list of hardware components in this set
        /// </summary>
        [XmlElement(ElementName = "HardwareComponents")]
        public List<HardwareComponent> HardwareComponents { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the HardwareSet class.
        /// </summary>
        public HardwareSet()
        {
            // Deserialization also runs this constructor, so HardwareComponents is never null
            // unless the XML or a caller sets it.
            Type = HARDWARE_SET_TYPE.Unknown;
            HardwareComponents = new List<HardwareComponent>();
        }

        /// <summary>
        /// Initializes a new instance of the HardwareSet class.
        /// </summary>
        /// <param name="copyFrom">HardwareSet to copy.</param>
        public HardwareSet(HardwareSet copyFrom)
        {
            Type = copyFrom.Type;
            Name = copyFrom.Name;

            HardwareComponents = new List<HardwareComponent>();
            // Throws if the source list is null. The list is new, but the components in it are the
            // same objects as in the source.
            foreach (HardwareComponent hardwareComponent in copyFrom.HardwareComponents)
            {
                HardwareComponents.Add(hardwareComponent);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Overriden to handle hardware set equality
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>True if objects are equal else false</returns>
        public override bool Equals(object obj)
        {
            HardwareSet compareTo = obj as HardwareSet;

            if (compareTo == null)
            {
                return false;
            }

            // Equal sets need the same components in the same order. The same components in a
            // different order do not count as equal.
            return Type == compareTo.Type && Name == compareTo.Name && HardwareComponents.SequenceEqual(compareTo.HardwareComponents);
        }

        /// <summary>
        /// Override to provide hashcode based on type
        /// </summary>
        /// <returns>Hashcode of type</returns>
        public override int GetHashCode()
        {
            // The hash is taken from Type alone. It stays consistent with Equals, because equal
            // sets always share a Type, but all sets of one type land in the same bucket.
            return (int)Type;
        }

        /// <summary>
        /// Gets the first occurence of the hardware component with given type
        /// </summary>
        /// <param name="type">Type of hardware component</param>
        /// <returns>Hardware component with given type or null if not present</returns>
        public HardwareComponent TryGetHardwareComponentWithType(HARDWARE_COMPONENT_TYPE type)
        {
            if (HardwareComponents == null)
            {
                return null;
            }

            for (int i = 0; i < HardwareComponents.Count; i++)
            {
                if (HardwareComponents[i].Type == type)
                {
                    return HardwareComponents[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Generates a hash of the relevant components in this hardware set
        /// </summary>
        /// <returns>Generated hash</returns>
        public byte[] GenerateHash()
        {
            string hashMe = "";

            // Only diaphragm, sensor, tube and generator serials go into the hash. Changes to
            // other components do not change it.
            foreach (var comp in HardwareComponents)
            {
                if (comp.Type == HARDWARE_COMPONENT_TYPE.Diaphragm
                    || comp.Type == HARDWARE_COMPONENT_TYPE.Sensor
                    || comp.Type == HARDWARE_COMPONENT_TYPE.Tube
                    || comp.Type == HARDWARE_COMPONENT_TYPE.Generator)
                {
                    // Serials are joined with no separator, so the order of components matters.
                    // For example, "AB"+"C" and "A"+"BC" both give "ABC" and the same hash. A null
                    // serial on one of these types throws here, because this step sits outside the
                    // try block.
                    hashMe = string.Concat(hashMe, comp.SerialNumber.Trim());
                }
            }

            try
            {
                // UTF-16 little-endian bytes, two per character, so the hash differs from one
                // taken over UTF-8 bytes of the same serials.
                UnicodeEncoding encoding = new UnicodeEncoding();
                byte[] bytes = encoding.GetBytes(hashMe);
                System.Security.Cryptography.SHA1Managed sha1 = new System.Security.Cryptography.SHA1Managed();
                // The result is a 20-byte SHA-1 digest. A set with none of the four component
                // types hashes the empty string.
                return sha1.ComputeHash(bytes);
            }
            catch (Exception)
            {
                //
                // Swallow
                //
            }

            // Null is returned only if encoding or hashing failed inside the try block.
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Represents a hardware component
    /// </summary>
    [Serializable]
    public class HardwareComponent
    {
        #region Properties

        /// <summary>
        /// The type of the hardware component
        /// </summary>
        [XmlElement(ElementName = "Type")]
        public HARDWARE_COMPONENT_TYPE Type { get; set; }

        /// <summary>
        /// The name of the hardware component
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// The serial number of the hardware component
        /// </summary>
        [XmlElement(ElementName = "SerialNumber")]
        public string SerialNumber { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the HardwareComponent class.
        /// </summary>
        public HardwareComponent()
        {
            Type = HARDWARE_COMPONENT_TYPE.Unknown;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Overriden to handle hardware-component equality
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>True if objects are equal, else false</returns>
        public override bool Equals(object obj)
        {
            HardwareComponent compareTo = obj as HardwareComponent;

            if (compareTo == null)
            {
                return false;
            }

            // Ordinal comparison of Name and SerialNumber. Two nulls count as equal.
            return Type == compareTo.Type && Name == compareTo.Name && SerialNumber == compareTo.SerialNumber;
        }

        /// <summary>
        /// Overrides to generate hash-code based on the three properties
        /// </summary>
        /// <returns>Generated hash code</returns>
        public override int GetHashCode()
        {
            var nameHash = Name == null ? 0 : Name.GetHashCode();
            var serailHash = SerialNumber == null ? 0 : SerialNumber.GetHashCode();

            // Null strings hash as 0, which matches Equals treating two nulls as equal. The XOR
            // means swapping Name and SerialNumber gives the same hash.
            return (int)Type ^ nameHash ^ serailHash;
        }
        #endregion
    }
}
