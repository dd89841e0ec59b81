/*
 * Stores device registrations as XML files in a NetworkDevices folder under the media share's UNC
 * path, creating the folder on construction if it is absent. Each device maps to one file, named
 * device_ plus the lowercase hex MD5 hash of its Uid, so PersistDevice, Delete and LoadAll all
 * agree on file names. Persisting a device whose Uid is already stored replaces its file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using VelnoLin.Tools;

namespace Evvovik.Api.AppServices.V3.Device.Backend
{
    internal class DevicePersistenceGateway
    {
        private const string DeviceFilePrefix = "device_";
        private readonly XmlSerializer _serializer;
        private readonly string _persistencePath;

        public DevicePersistenceGateway(IMediaShare mediaShare)
        {
            _serializer = new XmlSerializer(typeof(DeviceRegistrationDtoInternal));
            _persistencePath = Path.Combine(mediaShare.UncPath, "NetworkDevices");
            if (!Directory.Exists(_persistencePath))
            {
                Directory.CreateDirectory(_persistencePath);
            }
        }

        /// <summary>
        /// File.Create truncates an existing file, so this overwrites any earlier record that has
        /// the same Uid.
        /// </summary>
        public void PersistDevice(DeviceRegistrationDtoInternal device)
        {
            using (var stream = File.Create(GetDevicePersistencePath(device)))
            {
                _serializer.Serialize(stream, device);
            }
        }

        public void Delete(DeviceRegistrationDtoInternal device)
        {
            File.Delete(GetDevicePersistencePath(device));
        }

        public IEnumerable<DeviceRegistrationDtoInternal> LoadAll()
        {
            // The pattern only matches files named by GetDevicePersistencePath. ToList reads every
            // file before returning, so one file that fails to deserialize makes the whole load
            // throw.
            return Directory.EnumerateFiles(_persistencePath, DeviceFilePrefix + "*.xml").Select(Deserialize).ToList();
        }

        private DeviceRegistrationDtoInternal Deserialize(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (DeviceRegistrationDtoInternal)_serializer.Deserialize(stream);
            }
        }

        private string GetDevicePersistencePath(DeviceRegistrationDtoInternal device)
        {
            return Path.Combine(_persistencePath, DeviceFilePrefix + GetUidHash(device.Uid) + ".xml");
        }

        /// <summary>
        /// The 16 MD5 bytes each become two lowercase hex digits, giving a fixed 32-character name
        /// for any Uid length.
        /// </summary>
        private static string GetUidHash(string uid)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(uid)).Aggregate(string.Empty, (curr, next) => curr + next.ToString("x2"));
            }
        }
    }
}
