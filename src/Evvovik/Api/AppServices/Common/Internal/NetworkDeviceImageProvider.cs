/*
 * Looks up a stored network device image by Uid among XML files in a NetworkDevices folder on the
 * media share. Each lookup rescans every .xml file and reads only its Uid through the small
 * MinimalDeviceInfo mapping. It then fully deserializes the one file whose Uid matches.
 */
using VelnoLin.Tools;
using Evvovik.Api.AppServices.CommonTypes;
using Evvovik.Api.AppServicesTools.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evvovik.Api.AppServices.Common.Internal
{
    public class NetworkDeviceImageProvider
    {
        private readonly string _persistencePath;
        private IEnumerable<MinimalDeviceInfo> _minimalDeviceInfo;
        private readonly XmlSerializer _minimalInfoDeserializer;
        private readonly XmlSerializer _imageDeserializer;

        public NetworkDeviceImageProvider(IMediaShare mediaShare)
        {
            // Both serializers are built once and reused on every lookup.
            _minimalInfoDeserializer = new XmlSerializer(typeof(MinimalDeviceInfo));
            _imageDeserializer = new XmlSerializer(typeof(NetworkDeviceImage));

            _minimalDeviceInfo = new List<MinimalDeviceInfo>();

            // The folder is created here so that a later EnumerateFiles call finds an existing
            // directory.
            _persistencePath = System.IO.Path.Combine(mediaShare.UncPath, "NetworkDevices");

            if (!System.IO.Directory.Exists(_persistencePath))
            {
                System.IO.Directory.CreateDirectory(_persistencePath);
            }
        }

        public NetworkDeviceImage GetNetworkDeviceImage(string deviceUid)
        {
            // The index is rebuilt on every call, so files added or removed since the last lookup
            // are picked up, at the cost of reading every file each time.
            GetMinimalInfoFromAllDevices();

            // SingleOrDefault gives null when no file matches and throws when two files carry the
            // same Uid.
            var deviceInfo = _minimalDeviceInfo.SingleOrDefault(mdi => mdi.Uid == deviceUid);

            return deviceInfo != null ? DeserializeNetworkDeviceImage(deviceInfo.FileName) : null;
        }

        private void GetMinimalInfoFromAllDevices()
        {
            var fileNames = System.IO.Directory.EnumerateFiles(_persistencePath, "*.xml");

            _minimalDeviceInfo = fileNames.SelectSafe(DeserializeMinimalInfo).ToList();
        }

        private MinimalDeviceInfo DeserializeMinimalInfo(string fileName)
        {
            using (var fs = System.IO.File.OpenRead(fileName))
            {
                var deviceRegistration = (MinimalDeviceInfo)_minimalInfoDeserializer.Deserialize(fs);

                // FileName is not read from the XML. It is filled in here so that the matching
                // file can be reopened for the full image.
                deviceRegistration.FileName = fileName;

                return deviceRegistration;
            }
        }

        private NetworkDeviceImage DeserializeNetworkDeviceImage(string fileName)
        {
            using (var fs = System.IO.File.OpenRead(fileName))
            {
                return (NetworkDeviceImage)_imageDeserializer.Deserialize(fs);
            }
        }
    }
}
