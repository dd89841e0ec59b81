/*
 * Stores device registrations as one XML file per device in a NetworkDevices folder under the
 * media share, and reads them back. Three record shapes share the folder: current records and two
 * older shapes. Each shape has its own file-name prefix, wildcard pattern and XmlSerializer. A
 * file's name comes from the MD5 hash of the device Uid, so persist and delete calls for the same
 * Uid reach the same file. Loading enumerates the files matching one shape's pattern and
 * deserializes each one through SelectSafe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Evvovik.Api.AppServicesTools.Framework;
using VelnoLin.Tools;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    public class DevicePersistenceGateway
    {
        private const string DeviceFilePrefix = "V5_device_";
        private const string DeviceWildcardFileName = "V5_device_*.xml";
        private const string V4DeviceFilePrefix = "V4_device_";
        private const string V4DeviceWildcardFileName = "V4_device_*.xml";
        private const string V3DeviceFilePrefix = "device_";
        private const string V3DeviceWildcardFileName = "device_*.xml";

        /// <summary>
        /// Built once in the constructor and reused for every read and write of the matching record
        /// type.
        /// </summary>
        private readonly XmlSerializer _serializer;
        private readonly XmlSerializer _v4serializer;
        private readonly XmlSerializer _v3serializer;
        private readonly string _persistencePath;

        public DevicePersistenceGateway(IMediaShare mediaShare)
        {
            _serializer = new XmlSerializer(typeof(DeviceRegistrationDtoInternal));
            _v4serializer = new XmlSerializer(typeof(V4DeviceRegistrationDtoInternal));
            _v3serializer = new XmlSerializer(typeof(V3DeviceRegistrationDtoInternal));
            _persistencePath = Path.Combine(mediaShare.UncPath, "NetworkDevices");

            // Creating the folder up front means later File.Create and EnumerateFiles calls find
            // it in place.
            if (!Directory.Exists(_persistencePath))
            {
                Directory.CreateDirectory(_persistencePath);
            }
        }

        public void PersistDevice(DeviceRegistrationDtoInternal device)
        {
            // File.Create replaces any existing file, so persisting a device whose Uid is already
            // stored overwrites its earlier record instead of adding a second one.
            using (var stream = File.Create(GetDevicePersistencePath(device)))
            {
                _serializer.Serialize(stream, device);
            }
        }

        public void PersistV3Device(V3DeviceRegistrationDtoInternal device)
        {
            using (var stream = File.Create(GetV3DevicePersistencePath(device)))
            {
                _v3serializer.Serialize(stream, device);
            }
        }

        public void Delete(DeviceRegistrationDtoInternal device)
        {
            // File.Delete does nothing when the file is absent, so deleting a device that was
            // never persisted returns without error.
            File.Delete(GetDevicePersistencePath(device));
        }

        public void DeleteV3(V3DeviceRegistrationDtoInternal device)
        {
            File.Delete(GetV3DevicePersistencePath(device));
        }

        public void DeleteV4(V4DeviceRegistrationDtoInternal device)
        {
            File.Delete(GetV4DevicePersistencePath(device));
        }

        public IEnumerable<DeviceRegistrationDtoInternal> LoadAll()
        {
            var fileNames = Directory.EnumerateFiles(_persistencePath, DeviceWildcardFileName);

            // ToList reads every matched file now, so the caller gets a finished list, not a query
            // that goes back to the folder on each enumeration.
            return fileNames.SelectSafe(Deserialize).ToList();
        }

        public IEnumerable<V3DeviceRegistrationDtoInternal> LoadAllV3()
        {
            return Directory.EnumerateFiles(_persistencePath, V3DeviceWildcardFileName).SelectSafe(DeserializeV3).ToList();
        }

        public IEnumerable<V4DeviceRegistrationDtoInternal> LoadAllV4()
        {
            return Directory.EnumerateFiles(_persistencePath, V4DeviceWildcardFileName).SelectSafe(DeserializeV4).ToList();
        }

        private DeviceRegistrationDtoInternal Deserialize(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (DeviceRegistrationDtoInternal)_serializer.Deserialize(stream);
            }
        }

        private V3DeviceRegistrationDtoInternal DeserializeV3(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (V3DeviceRegistrationDtoInternal)_v3serializer.Deserialize(stream);
            }
        }

        private V4DeviceRegistrationDtoInternal DeserializeV4(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (V4DeviceRegistrationDtoInternal)_v4serializer.Deserialize(stream);
            }
        }

        private string GetDevicePersistencePath(DeviceRegistrationDtoInternal device)
        {
            // The path depends only on the Uid, so if a device's Uid changes after it is saved,
            // Delete targets a different file than the one it was saved under.
            return Path.Combine(_persistencePath, DeviceFilePrefix + GetUidHash(device.Uid) + ".xml");
        }

        private string GetV3DevicePersistencePath(V3DeviceRegistrationDtoInternal device)
        {
            return Path.Combine(_persistencePath, V3DeviceFilePrefix + GetUidHash(device.Uid) + ".xml");
        }

        private string GetV4DevicePersistencePath(V4DeviceRegistrationDtoInternal device)
        {
            return Path.Combine(_persistencePath, V4DeviceFilePrefix + GetUidHash(device.Uid) + ".xml");
        }

        private static string GetUidHash(string uid)
        {
            // MD5 yields 16 bytes, and each is formatted as two lowercase hex digits, giving 32
            // characters. A name therefore looks like V5_device_ followed by 32 hex digits and
            // .xml, whatever characters the Uid holds.
            return MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(uid)).Aggregate(String.Empty, (curr, next) => curr + next.ToString("x2"));
        }
    }
}
